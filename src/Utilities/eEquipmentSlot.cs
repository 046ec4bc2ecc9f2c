namespace Filter.Utilities
{
    /// <summary>
    /// The equipment slots Command.GetSlot names: a tItem's nStorage while its nStorageType is 8.
    /// </summary>
    enum eEquipmentSlot
    {
        Helmet = 1,
        Necklace,
        Armor,
        Weapon1,
        Skin1,
        Weapon2,
        Skin2,
        Ring1,
        Ring2,
        Badge,
        Pants,
        Boots,
        Earring,
        Aura,
        Pet
    }
}
