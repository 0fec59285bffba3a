-- WeddingMgnt schema and its seed rows; loaded on each start, so it runs again safely.

CREATE TABLE IF NOT EXISTS Country (CountryId serial PRIMARY KEY, CountryName text NOT NULL UNIQUE, DialingCode text NOT NULL);
CREATE TABLE IF NOT EXISTS EventType (EventTypeId int PRIMARY KEY, EventTypeName text NOT NULL);
CREATE TABLE IF NOT EXISTS Role (RoleId int PRIMARY KEY, RoleName text NOT NULL);
CREATE TABLE IF NOT EXISTS Module (ModuleId int PRIMARY KEY, ModuleName text NOT NULL);
CREATE TABLE IF NOT EXISTS RoleModule (RoleId int REFERENCES Role, ModuleId int REFERENCES Module, PRIMARY KEY (RoleId, ModuleId));
CREATE TABLE IF NOT EXISTS AclFunction (FunctionId int PRIMARY KEY, RoleId int NOT NULL, ModuleId int NOT NULL, FunctionName text NOT NULL,
    FOREIGN KEY (RoleId, ModuleId) REFERENCES RoleModule);

CREATE TABLE IF NOT EXISTS Users (UserId serial PRIMARY KEY, FirstName text, LastName text, MobileNo text, Email text NOT NULL, Address text,
    GenderId int, DOB date, ParentId int, CreatedBy int, AdultStatus int, DialingCode text, Password text, OTP text,
    IsVerified boolean NOT NULL DEFAULT false, HashKey text, UserToken text);
CREATE UNIQUE INDEX IF NOT EXISTS Users_Email ON Users (lower(Email));
CREATE TABLE IF NOT EXISTS MobileOTP (DialingCode text, MobileNo text, OTP text NOT NULL, PRIMARY KEY (DialingCode, MobileNo));

CREATE TABLE IF NOT EXISTS WeddingInfo (WeddingInfoId serial PRIMARY KEY, WeddingName text, WeddingDate date, WeddingBudget numeric,
    EventTypeId int REFERENCES EventType, WeddingImage text, CreatedBy int REFERENCES Users, UpdatedBy int);
CREATE TABLE IF NOT EXISTS Occasion (OccId serial PRIMARY KEY, WeddingInfoId int NOT NULL REFERENCES WeddingInfo, OccName text NOT NULL);
CREATE TABLE IF NOT EXISTS EventUser (WeddingInfoId int REFERENCES WeddingInfo, UserId int REFERENCES Users, RoleId int NOT NULL REFERENCES Role,
    PRIMARY KEY (WeddingInfoId, UserId));
CREATE TABLE IF NOT EXISTS Guest (GuestId serial PRIMARY KEY, WeddingInfoId int NOT NULL REFERENCES WeddingInfo, GuestTypeId int NOT NULL,
    GuestName text, ContactNo text);
CREATE TABLE IF NOT EXISTS LoveStory (WeddingInfoId int PRIMARY KEY REFERENCES WeddingInfo, StoryText text, StoryImage text,
    Status int NOT NULL DEFAULT 1, UpdatedBy int);
CREATE TABLE IF NOT EXISTS RSVPEventTemp (ETempId serial PRIMARY KEY, WeddingInfoId int NOT NULL REFERENCES WeddingInfo, Template text,
    CreatedBy int, Flag int, TypeId int);
CREATE TABLE IF NOT EXISTS RSVPSchedule (RSVPSchId serial PRIMARY KEY, WeddingInfoId int NOT NULL REFERENCES WeddingInfo, RSVPJson text,
    UserId int, ParentId int, Flag int, IsDone boolean NOT NULL DEFAULT false);
CREATE TABLE IF NOT EXISTS PhotoAlbum (AlbumId serial PRIMARY KEY, AlbumName text NOT NULL, OccId int REFERENCES Occasion,
    WeddingInfoId int NOT NULL REFERENCES WeddingInfo, CoverImage text, AccessFlag int, CreatedBy int, UpdatedBy int, UNIQUE (WeddingInfoId, AlbumName));
CREATE TABLE IF NOT EXISTS AlbumImage (ImageId serial PRIMARY KEY, AlbumId int NOT NULL REFERENCES PhotoAlbum, ImageName text NOT NULL, CreatedBy int);
CREATE TABLE IF NOT EXISTS SaveTheDate (STDId serial PRIMARY KEY, WeddingInfoId int NOT NULL REFERENCES WeddingInfo, ImageName text NOT NULL, CreatedBy int);
CREATE TABLE IF NOT EXISTS VendorImage (ImageId serial PRIMARY KEY, VendorId int NOT NULL, ImageName text NOT NULL, IsDefault int NOT NULL DEFAULT 0);

INSERT INTO Country (CountryName, DialingCode) VALUES ('India', '+91'), ('Indonesia', '+62'), ('United Kingdom', '+44'), ('United States', '+1')
    ON CONFLICT DO NOTHING;
INSERT INTO EventType VALUES (1, 'Wedding'), (2, 'Engagement'), (3, 'Reception') ON CONFLICT DO NOTHING;
INSERT INTO Role VALUES (1, 'Host'), (2, 'Guest') ON CONFLICT DO NOTHING;
INSERT INTO Module VALUES (1, 'Love Story'), (2, 'RSVP'), (3, 'Photo Album'), (4, 'Save The Date') ON CONFLICT DO NOTHING;
INSERT INTO RoleModule VALUES (1, 1), (1, 2), (1, 3), (1, 4), (2, 1), (2, 2), (2, 3) ON CONFLICT DO NOTHING;
INSERT INTO AclFunction VALUES (1, 1, 1, 'View'), (2, 1, 1, 'Edit'), (3, 1, 2, 'View'), (4, 1, 2, 'Edit'), (5, 1, 3, 'View'), (6, 1, 3, 'Edit'),
    (7, 1, 4, 'View'), (8, 1, 4, 'Edit'), (9, 2, 1, 'View'), (10, 2, 2, 'View'), (11, 2, 3, 'View') ON CONFLICT DO NOTHING;
