-- The sample database the example opens: sqlite3 sample.db < sample.sql
CREATE TABLE Cities (
    Code TEXT PRIMARY KEY,
    Name TEXT NOT NULL
);

CREATE TABLE Persons (
    DeptId SMALLINT NOT NULL,
    PersonNo INT NOT NULL,
    Name TEXT NOT NULL,
    CNP TEXT,
    BirthDate DATETIME,
    Salary DECIMAL,
    Rating DOUBLE,
    City TEXT,
    Active BOOLEAN,
    Photo BLOB,
    PRIMARY KEY (DeptId, PersonNo)
);

INSERT INTO Cities VALUES ('B', 'Bucharest'), ('CJ', 'Cluj-Napoca'), ('IS', 'Iasi'), ('TM', 'Timisoara');

INSERT INTO Persons VALUES (1, 1, 'Ana Pop', '2850101123456', '1985-01-01 00:00:00', 4500.50, 4.5, 'CJ', 1, NULL);
INSERT INTO Persons VALUES (1, 2, 'Ion Ionescu', '1790315223344', '1979-03-15 00:00:00', 5200, 3.8, 'B', 1, NULL);
INSERT INTO Persons VALUES (2, 1, 'Maria Dinu', '2920720334455', '1992-07-20 00:00:00', 3900.25, 4.9, 'IS', 0, NULL);
INSERT INTO Persons VALUES (2, 2, 'Dan Stan', NULL, NULL, NULL, NULL, NULL, NULL, NULL);
