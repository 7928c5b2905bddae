-- Tables and keys of the mainsub database that ws_sys reads and writes (SQL Server and PostgreSQL).
CREATE TABLE uzytkownicy (
    lid INT NOT NULL PRIMARY KEY,
    uzytkownik VARCHAR(100) NOT NULL UNIQUE,
    klucz VARCHAR(100) NOT NULL
);

CREATE TABLE urzadzenia (
    idurzadzenia VARCHAR(100) NOT NULL PRIMARY KEY,
    rodzaj VARCHAR(100) NOT NULL
);

CREATE TABLE stanowiska (
    stanowisko INT NOT NULL PRIMARY KEY,
    komputer VARCHAR(100) NOT NULL,
    systemlogin VARCHAR(100) NOT NULL,
    UNIQUE (komputer, systemlogin)
);

-- poziom: P program (numer 0), U user (numer = lid), S workstation (numer = stanowisko)
CREATE TABLE ustawienia (
    poziom CHAR(1) NOT NULL,
    numer INT NOT NULL,
    nazwa VARCHAR(100) NOT NULL,
    wartosc VARCHAR(4000),
    PRIMARY KEY (poziom, numer, nazwa)
);
