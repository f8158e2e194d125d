-- File imports: each procedure reads the file at FilePath on the database's side (pg_read_file: an absolute path).
-- All files: comma-separated, no quotes, one record a line; lines whose figures do not parse are headings.
-- Issued capital (IXddmmyy.csv, one heading line; ffIXddmmyy.csv, two heading lines: a title and the column names):
--   Symbol,Series,ISIN,Security Name,Issued Shares,Face Value   e.g. INFY,EQ,INE009A01021,Infosys Ltd,4150000000,5
--   the file's date comes from its name; a security given again for that date replaces the earlier row.
-- F&O fund files of the clearing bank (one heading line):
--   BK01 (receipts):  Date (dd-mm-yyyy),Client Code,Instrument No,Amount   e.g. 15-04-2026,UCC01,000123,25000.00
--   BK02 (payments):  DDMMYYYY date and 6-digit instrument no joined,Client Code,four fields not read,Amount
--                     e.g. 15042026000456,UCC01,Client One,HDFC Bank,50100012345,HDFC0000001,1437.50
-- MCX-SX STT (one heading line):  Trade Date (dd-mm-yyyy),Client Code,Taxable Value,STT   e.g. 15-04-2026,UCC01,100000,25
-- STT given again for the same date and client replaces the earlier rows.

create or replace function file_lines(FilePath varchar) returns table(n bigint, f text[]) language sql as $$
    select n, string_to_array(l, ',') from regexp_split_to_table(replace(pg_read_file(FilePath), E'\r', ''), E'\n')
        with ordinality t(l, n) where trim(l) <> ''
$$;

create or replace function importissuedcapitaldetails_csv(FilePath varchar, filedate date, userId varchar, dd int)
returns table(imported bigint) language sql as $$
    with r as (select distinct on (upper(trim(f[1])), upper(trim(f[2]))) upper(trim(f[1])) sym, upper(trim(f[2])) ser,
                   trim(f[3]) isin, trim(f[4]) nm, trim(f[5])::numeric sh, nullif(trim(f[6]), '')::numeric fv
               from file_lines(FilePath) where trim(f[5]) ~ '^[0-9]+(\.[0-9]+)?$' order by 1, 2, n desc),
    d as (delete from Trans_IssuedCapital t using r
          where IssuedCapital_Date = filedate and IssuedCapital_Symbol = r.sym and IssuedCapital_Series = r.ser),
    i as (insert into Trans_IssuedCapital (IssuedCapital_Date, IssuedCapital_Symbol, IssuedCapital_Series, IssuedCapital_ISIN,
              IssuedCapital_Name, IssuedCapital_Shares, IssuedCapital_FaceValue, IssuedCapital_CreateUser, IssuedCapital_CreateDateTime)
          select filedate, sym, ser, isin, nm, sh, fv, userId, now() from r returning 1)
    select count(*) from i
$$;

create or replace function sp_insup_fundfilesfo(Module varchar, ModifyUser int, ExcSegmt int, ExchangeSegmentID int,
    CashBankAccount varchar, FilePath varchar, ExchangeTrades_CompanyID varchar, FinYear varchar, Mode varchar)
returns table(cashbank_instrumentdate varchar, cashbank_instrumentnumber varchar, cashbank_subaccount varchar,
    cashbank_amountdeposit numeric, cashbank_amountwithdrawl numeric, cashbank_mainaccount varchar, cashbank_exchangesegment int)
language sql as $$
    select to_char(case when Mode = 'BK01' then to_date(trim(f[1]), 'DD-MM-YYYY') else to_date(left(trim(f[1]), 8), 'DDMMYYYY') end, 'YYYY-MM-DD')::varchar,
        case when Mode = 'BK01' then trim(f[3]) else substr(trim(f[1]), 9, 6) end::varchar, upper(trim(f[2]))::varchar,
        case when Mode = 'BK01' then trim(f[4])::numeric else 0 end, case when Mode = 'BK01' then 0 else trim(f[7])::numeric end,
        CashBankAccount, ExcSegmt
    from file_lines(FilePath) where n > 1 order by n
$$;

create or replace function xmlcashbankinsert(cashBankData text, createuser int, finyear varchar, compID varchar,
    CashBankName varchar, TDate date, BRS int) returns void language sql as $$
    insert into Trans_CashBank (CashBank_TransactionDate, CashBank_InstrumentDate, CashBank_InstrumentNumber, CashBank_MainAccount,
        CashBank_SubAccount, CashBank_AmountDeposit, CashBank_AmountWithdrawl, CashBank_BankName, CashBank_BRS, CashBank_CompanyID,
        CashBank_FinYear, CashBank_ExchangeSegment, CashBank_CreateUser, CashBank_CreateDateTime)
    select TDate, x.dt, x.no, x.main, x.sub, x.dep, x.wd, CashBankName, BRS, compID, finyear, x.seg, createuser, now()
    from (select left((xpath('/*/cashbank_instrumentdate/text()', r))[1]::text, 10)::date dt,
              (xpath('/*/cashbank_instrumentnumber/text()', r))[1]::text no, (xpath('/*/cashbank_mainaccount/text()', r))[1]::text main,
              (xpath('/*/cashbank_subaccount/text()', r))[1]::text sub, (xpath('/*/cashbank_amountdeposit/text()', r))[1]::text::numeric dep,
              (xpath('/*/cashbank_amountwithdrawl/text()', r))[1]::text::numeric wd, (xpath('/*/cashbank_exchangesegment/text()', r))[1]::text::int seg
          from unnest(xpath('/*/*[cashbank_subaccount]', xmlparse(document cashBankData))) r) x
    where not exists (select 1 from Trans_CashBank t where CashBank_MainAccount = x.main and CashBank_SubAccount = x.sub
        and CashBank_InstrumentNumber = x.no and CashBank_InstrumentDate = x.dt and CashBank_AmountDeposit = x.dep
        and CashBank_AmountWithdrawl = x.wd)
$$;

create or replace function import_stt_mcxcm(Module varchar, FilePath varchar, ModifyUser int, ExcSegmt int,
    ExchangeTrades_CompanyID varchar) returns table(imported bigint) language sql as $$
    with r as (select to_date(trim(f[1]), 'DD-MM-YYYY') dt, upper(trim(f[2])) cl, trim(f[3])::numeric tv, trim(f[4])::numeric stt
               from file_lines(FilePath) where n > 1),
    d as (delete from Trans_STTMCXSX t using r where STT_Date = r.dt and STT_ClientCode = r.cl and STT_ExchangeSegment = ExcSegmt
          and STT_CompanyID = ExchangeTrades_CompanyID),
    i as (insert into Trans_STTMCXSX (STT_Date, STT_ClientCode, STT_TaxableValue, STT_Amount, STT_ExchangeSegment, STT_CompanyID,
              STT_CreateUser, STT_CreateDateTime)
          select dt, cl, tv, stt, ExcSegmt, ExchangeTrades_CompanyID, ModifyUser, now() from r returning 1)
    select count(*) from i
$$;
