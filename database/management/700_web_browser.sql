-- The web-shop browser entries all companies share (the Library's WebBrowserManagment/WebshopBrowser.cs):
-- the shops with their login page, the buttons and the frames of each; WebOverview and
-- WebFrameOverview give them with the shop's login page as WebShopFetchCommand reads them. Re-runnable.
CREATE TABLE IF NOT EXISTS Web_WebBrowser (
    Web_WebBrowserId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    WebBrowserLoginSide VARCHAR(1024) NOT NULL
);

CREATE TABLE IF NOT EXISTS Web_WebBrowserButton (
    Web_WebBrowserButtonId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Web_WebBrowserId BIGINT NOT NULL,
    ButtonCharacter INT NOT NULL,
    ButtonName VARCHAR(255) NOT NULL DEFAULT '',
    MethodName VARCHAR(255) NOT NULL DEFAULT '',
    FOREIGN KEY (Web_WebBrowserId) REFERENCES Web_WebBrowser (Web_WebBrowserId)
);

CREATE TABLE IF NOT EXISTS Web_WebBrowserFrame (
    Web_WebBrowserFrameId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Web_WebBrowserId BIGINT NOT NULL,
    ButtonCharacter INT NULL,
    ButtonName VARCHAR(255) NOT NULL DEFAULT '',
    MethodName VARCHAR(255) NOT NULL DEFAULT '',
    FrameCharacter VARCHAR(50) NULL,
    FrameDistributor INT NULL,
    FrameName VARCHAR(255) NOT NULL DEFAULT '',
    FOREIGN KEY (Web_WebBrowserId) REFERENCES Web_WebBrowser (Web_WebBrowserId)
);

CREATE OR REPLACE VIEW WebOverview AS
SELECT b.Web_WebBrowserId, b.ButtonCharacter, b.ButtonName, b.MethodName, w.WebBrowserLoginSide
FROM Web_WebBrowserButton b INNER JOIN Web_WebBrowser w ON w.Web_WebBrowserId = b.Web_WebBrowserId;

CREATE OR REPLACE VIEW WebFrameOverview AS
SELECT f.Web_WebBrowserId, f.ButtonCharacter, f.ButtonName, f.MethodName, f.FrameCharacter, f.FrameDistributor, f.FrameName, w.WebBrowserLoginSide
FROM Web_WebBrowserFrame f INNER JOIN Web_WebBrowser w ON w.Web_WebBrowserId = f.Web_WebBrowserId;
