-- Creates the SOLDEVO database on MariaDB with the tables that SOLDEVOEntities.ssdl maps.
CREATE DATABASE SOLDEVO;
CREATE USER IF NOT EXISTS soldevo@localhost IDENTIFIED BY 'soldevo';
GRANT ALL ON SOLDEVO.* TO soldevo@localhost;
USE SOLDEVO;
CREATE SEQUENCE OrderNumber START WITH 1;
CREATE TABLE Customer (TelefonNr INT PRIMARY KEY, Navn VARCHAR(100), Gade VARCHAR(100), PostNr INT NOT NULL,
    `By` VARCHAR(100), Oprettet DATETIME NOT NULL, Email VARCHAR(100), CreditLimit DECIMAL(18,2) NOT NULL, Approved BOOLEAN NOT NULL);
CREATE TABLE Item (VareId VARCHAR(20) PRIMARY KEY, Beskrivelse VARCHAR(100), Enhedspris DECIMAL(18,2) NOT NULL);
CREATE TABLE OrderState (Id INT PRIMARY KEY, Description VARCHAR(50));
CREATE TABLE `Order` (OrdreId INT PRIMARY KEY, KundeNr INT NOT NULL REFERENCES Customer (TelefonNr),
    OrderStateId INT NOT NULL REFERENCES OrderState (Id), LeveringAtt VARCHAR(100), LeveringNavn VARCHAR(100),
    LeveringGade VARCHAR(100), LeveringPostNr INT NOT NULL, LeveringBy VARCHAR(100), Oprettet DATETIME NOT NULL,
    Total DECIMAL(18,2) NOT NULL);
CREATE TABLE OrderLine (Id INT AUTO_INCREMENT PRIMARY KEY, OrdreId INT NOT NULL REFERENCES `Order` (OrdreId),
    VareId VARCHAR(20) NOT NULL REFERENCES Item (VareId), VareBeskrivelse VARCHAR(100),
    Enhedspris DECIMAL(18,2) NOT NULL, Antal DOUBLE NOT NULL, Total DOUBLE);
CREATE TABLE Payment (Id INT AUTO_INCREMENT PRIMARY KEY, OrderId INT NOT NULL REFERENCES `Order` (OrdreId),
    Amount DECIMAL(18,2) NOT NULL, PaymentDate DATETIME NOT NULL);
INSERT INTO OrderState VALUES (1, 'StandingValidationFailed'), (10, 'OrderReceived'), (15, 'StandingValidated'),
    (20, 'Shipped'), (25, 'Invoiced'), (30, 'PaymentRecieved');
INSERT INTO Item VALUES ('1001', 'Skrue', 2.50), ('1002', 'Skive', 1.25);
