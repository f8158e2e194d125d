-- The rows a first sign-in needs: user 1 of company COR0000001 on its BSE CM segment (segment 1, exchange segment 1),
-- financial year 2026-2027, and a clearing bank account of that segment.
insert into tbl_master_user values (1, 'admin', 'COR0000001', '2026-2027', '2026-04-01', '2027-03-31', 1, 1, 1, '2026001N', '2026-04-01');
insert into tbl_master_Exchange (exh_cntId, exh_shortName) values ('EXC0000001', 'BSE');
insert into tbl_master_segment (seg_name) values ('BSE-CM');
insert into tbl_master_companyExchange (exch_compId, exch_exchId, exch_segmentId, exch_membershipType, exch_TMCode) values ('COR0000001', 'EXC0000001', 'CM', 'BSE', '90123');
insert into Master_MainAccount (MainAccount_AccountCode, MainAccount_Name, MainAccount_BankAcNumber, MainAccount_BankCashType, MainAccount_BankAccountType, MainAccount_BankCompany, MainAccount_ExchangeSegment) values ('BNK001', 'Clearing Bank', '000111222333', 'Bank', 'Clearing', 'COR0000001', 1);
