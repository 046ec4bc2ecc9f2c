namespace Filter.Utilities
{
    class Money
    {
        /// <summary>
        /// Copper as gems, gold, silver and copper: 1 Silver = 1,000 Copper, 1 Gold = 1,000 Silver,
        /// 1 Gem = 100 Gold.
        /// </summary>
        public static string ConvertMoney(long Copper)
        {
            return string.Format("{0}Gem {1}Gold {2}Silver {3}Copper", Copper / 100000000, Copper / 1000000 % 100, Copper / 1000 % 1000, Copper % 1000);
        }
    }
}
