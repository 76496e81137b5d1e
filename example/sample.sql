-- A few rows for the example: a Childcare provider, its groups, three children and March 2024's visits.
REPLACE INTO staff.providers VALUES (1, 'Childcare', NULL, 'Sunny Day Care', '1 Main St', 'Atlanta', 'GA', '30301');
REPLACE INTO staff.`groups` VALUES (1, 1, '1-2 yrs'), (2, 1, '3-5 yrs');
REPLACE INTO staff.customers VALUES (1, 1, 'Ann', 'Baker', '2022-04-02'), (2, 1, 'Ben', 'Cole', '2021-01-15'),
    (3, 1, 'Cara', 'Diaz', '2019-09-30');
DELETE FROM staff.enrolls WHERE client IN (1, 2, 3);
INSERT INTO staff.enrolls VALUES (1, '2023-10-02', '2023-12-22', 1, 'F'), (1, '2024-01-08', NULL, 1, 'F'),
    (2, '2024-02-01', NULL, 1, 'R'), (3, '2023-08-01', '2024-03-29', 2, 'P');
DELETE FROM childcare.client_visits WHERE client IN (1, 2, 3);
INSERT INTO childcare.client_visits VALUES (1, '2024-03-04', 3), (2, '2024-03-04', 3), (3, '2024-03-04', 3),
    (1, '2024-03-05', 3), (3, '2024-03-05', 3), (2, '2024-03-06', 3);
