-- Sample accounts for trying the filter by hand (stand-in for rows of the game's Account database).
-- Load into the file the filter created: sqlite3 Account.db < stubs/Account.sql
INSERT OR REPLACE INTO tAccounts (nEMID, sUsername, sUserPass) VALUES
    (1, 'alice', 'alice'),
    (2, 'bob', 'bob'),
    (3, 'admin', 'admin');
