-- Sample characters, shapes, equipped items (nStorageType 8) and storage money for trying the filter by
-- hand (stand-in for rows of the game's Character database). Money is in copper.
-- Load into the file the filter created: sqlite3 Character.db < stubs/Character.sql
INSERT OR REPLACE INTO tCharacters (nCharNo, nUserNo, nSlotNo, sID, nLevel, nFame, nMoney, nStrength, nDexterity, nConstitute, nIntelligence, nMentalPower, nAdminLevel) VALUES
    (1, 1, 0, 'Alice', 40, 120, 250123456, 50, 30, 40, 10, 12, 0),
    (2, 2, 0, 'Bob', 25, 10, 50000, 20, 45, 25, 15, 10, 0),
    (3, 3, 0, 'Admin', 100, 0, 0, 99, 99, 99, 99, 99, 50);
INSERT OR REPLACE INTO tCharacterShapes (nCharNo, nClass, nGender) VALUES (1, 6, 0), (2, 11, 1), (3, 1, 1);
INSERT OR REPLACE INTO tItems (nItemKey, nOwner, nStorageType, nStorage, nItemID) VALUES
    (1, 1, 8, 1, 1), (2, 1, 8, 3, 3), (3, 1, 8, 4, 4), (4, 2, 8, 12, 8);
INSERT OR REPLACE INTO tUserMoneys (nUserNo, nUserMoney) VALUES (1, 5000000), (2, 100000), (3, 0);
INSERT OR REPLACE INTO tGuilds (nNo, sName) VALUES (1, 'Wanderers');
INSERT OR REPLACE INTO tGuildMembers (nCharNo, nNo) VALUES (1, 1);
INSERT OR REPLACE INTO tMarriages (nCharNo, nPartnerCharNo, nStatus) VALUES (1, 2, 1), (2, 1, 1);
