-- Tables that the jobs read, for MariaDB.
CREATE DATABASE IF NOT EXISTS staff;
CREATE DATABASE IF NOT EXISTS childcare;
CREATE DATABASE IF NOT EXISTS adhc;

CREATE TABLE IF NOT EXISTS staff.providers (
    id INT UNSIGNED PRIMARY KEY,
    type VARCHAR(16) NOT NULL,  -- ADHC, Childcare or NWA
    db VARCHAR(64),             -- the database that holds an ADHC provider's client_visits
    name VARCHAR(128) NOT NULL,
    address VARCHAR(128),
    city VARCHAR(64),
    state VARCHAR(16),
    zip VARCHAR(16)
);

CREATE TABLE IF NOT EXISTS staff.`groups` (
    id INT UNSIGNED PRIMARY KEY,
    provider INT UNSIGNED NOT NULL,
    name VARCHAR(64) NOT NULL
);

CREATE TABLE IF NOT EXISTS staff.customers (
    id INT UNSIGNED PRIMARY KEY,
    provider INT UNSIGNED NOT NULL,
    first_name VARCHAR(64) NOT NULL,
    last_name VARCHAR(64) NOT NULL,
    birthday DATE NOT NULL
);

CREATE TABLE IF NOT EXISTS staff.enrolls (
    client INT UNSIGNED NOT NULL,
    start_date DATE NOT NULL,
    end_date DATE,               -- NULL: open end
    group_id INT UNSIGNED NOT NULL,
    eligibility CHAR(1) NOT NULL, -- F, R or P
    PRIMARY KEY (client, start_date)
);

CREATE TABLE IF NOT EXISTS staff.nwa_visits (
    id INT UNSIGNED PRIMARY KEY,
    client INT UNSIGNED NOT NULL,
    date DATE NOT NULL,
    visited TINYINT(1) NOT NULL
);

CREATE TABLE IF NOT EXISTS childcare.client_visits (
    client INT UNSIGNED NOT NULL,
    date DATE NOT NULL,
    meals INT UNSIGNED NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS adhc.client_visits (
    client INT UNSIGNED NOT NULL,
    date DATE NOT NULL,
    shift CHAR(1) NOT NULL,
    status INT NOT NULL           -- 1: visited
);
