-- Demat batch export (frm_ExportNsdlDematTransaction, frm_Download): batch summary, NSDL / SPEED-E / EKOOL / CDSL / POA / UDIFF / eDIS files.
-- Instructions are Trans_DematTransactions rows (Type TR, POA or EDIS) of a DP account (OwnAccountS = Master_DPAccounts.DPAccounts_ID);
-- param_batch lists the marked rows as id~dp~transactiontype~settlement, each followed by a comma.
create or replace function demat_code(tt varchar) returns varchar language sql as $$
select case tt when 'Intra-Depository' then '904' when 'PoolToPool Intra-DP' then '906' when 'Inter-Depository' then '925'
  when 'Early PayIn' then '934' when 'InterSettlement' then '912' else '905' end $$;

-- Batch numbers are kept per DP, as the files are named: the instructions of every account of the account's DP.
create or replace function demat_dp_rows(accid int) returns setof Trans_DematTransactions language sql as $$
select t.* from Trans_DematTransactions t join Master_DPAccounts a on a.DPAccounts_ID::varchar = t.DematTransactions_OwnAccountS
where a.DPAccounts_DPID = (select DPAccounts_DPID from Master_DPAccounts where DPAccounts_ID = accid) $$;

create or replace function demat_mark(accid int, param_batch varchar, batch_num varchar, kind varchar, execdate timestamp,
  s_mi varchar, s_intra varchar, s_pp varchar, s_inter varchar, s_is varchar) returns int language plpgsql as $$
declare n int;
begin
  if exists (select 1 from demat_dp_rows(accid) where DematTransactions_BatchNumber = batch_num) then
    return -1;
  end if;
  update Trans_DematTransactions set DematTransactions_BatchNumber = batch_num, DematTransactions_BatchType = kind, DematTransactions_ExecDate = execdate,
    DematTransactions_SlipNumber = nullif(split_part(case DematTransactions_TransactionType when 'Intra-Depository' then s_intra when 'PoolToPool Intra-DP' then s_pp
      when 'Inter-Depository' then s_inter when 'InterSettlement' then s_is else s_mi end, '~', 1), '')
  where DematTransactions_OwnAccountS = accid::varchar and DematTransactions_BatchNumber is null
    and DematTransactions_ID in (select split_part(x, '~', 1)::int from unnest(string_to_array(param_batch, ',')) x where x <> '');
  get diagnostics n = row_count;
  return n;
end $$;

create or replace function demat_rows(accid int, batch_num varchar) returns setof Trans_DematTransactions language sql as $$
select * from Trans_DematTransactions where DematTransactions_OwnAccountS = accid::varchar and DematTransactions_BatchNumber = batch_num order by DematTransactions_ID $$;

create or replace function demat_exists() returns refcursor language plpgsql as $$
declare c refcursor;
begin
  open c for select 'BatchNumber Exists'::varchar as "Message";
  return c;
end $$;

-- NSDL instruction file: details (record 02: batch, then the serial the page or, for POA, the procedure numbers), header (01), trailer (99, or the EKOOL file name)
create or replace function demat_nsdl(kind varchar, accid int, execdate timestamp, param_batch varchar, batch_num varchar, create_datetime timestamp,
  s_mi varchar, s_intra varchar, s_pp varchar, s_inter varchar, s_is varchar, cmbpid varchar) returns setof refcursor language plpgsql as $$
declare n int := demat_mark(accid, param_batch, batch_num, kind, execdate, s_mi, s_intra, s_pp, s_inter, s_is); a Master_DPAccounts; d refcursor; h refcursor; t refcursor;
begin
  if n < 0 then return next demat_exists(); return; end if;
  select * into a from Master_DPAccounts where DPAccounts_ID = accid;
  open d for select '02'::varchar as rt, lpad(batch_num, 5, '0') as bn,
      case when kind like 'POA%' then lpad((row_number() over (order by DematTransactions_ID))::text, 5, '0') end as sn,
      demat_code(DematTransactions_TransactionType) as tc, rpad(a.DPAccounts_ClientID, 8) as cl, rpad(DematTransactions_ISIN, 12) as isin,
      lpad(((DematTransactions_Quantity * 1000)::bigint)::text, 15, '0') as qty, to_char(execdate, 'YYYYMMDD') as ed,
      rpad(coalesce(DematTransactions_DPIDT, ''), 8) as tdp, rpad(coalesce(DematTransactions_ClientIDT, ''), 8) as tcl,
      rpad(coalesce(DematTransactions_SettlementNumberS, ''), 7) as ss, rpad(coalesce(DematTransactions_SettlementNumberT, ''), 7) as ts,
      lpad(coalesce(DematTransactions_SlipNumber, ''), 10, '0') as slip
    from demat_rows(accid, batch_num);
  open h for select '01'::varchar as rt, rpad(a.DPAccounts_DPID, 8) as dp, nullif(cmbpid, '') as cm, lpad(batch_num, 5, '0') as bn,
    lpad(n::text, 5, '0') as "TotalNo_DetailRecords", to_char(create_datetime, 'YYYYMMDD') as dt;
  if kind = 'NSDL-EKOOL' then
    open t for select 'EKOOL_' || a.DPAccounts_DPID || '_' || batch_num as "FileName";
  else
    open t for select '99' || lpad(n::text, 5, '0') as rt;
  end if;
  return next d; return next h; return next t;
end $$;

-- CDSL file: combined CDAS and EASIEST answer the header (FileName: DP code, batch, count, date, operator[~BO id for the transactions' EASIEST]) and <TP>-tagged details;
-- the others answer trailer (99), details (02), header (01), file name, which the page writes from the third to the first.
create or replace function demat_cdsl(kind varchar, combined boolean, accid int, tp varchar, execdate timestamp, param_batch varchar, batch_num varchar,
  slip varchar, operatorid varchar, create_datetime timestamp) returns setof refcursor language plpgsql as $$
declare n int := demat_mark(accid, param_batch, batch_num, kind, execdate, slip, slip, slip, slip, slip); a Master_DPAccounts; hd varchar;
  h refcursor; d refcursor; t refcursor; f refcursor;
begin
  if n < 0 then return next demat_exists(); return; end if;
  select * into a from Master_DPAccounts where DPAccounts_ID = accid;
  hd := substr(a.DPAccounts_DPID, 3, 6) || lpad(batch_num, 5, '0') || lpad(n::text, 5, '0') || to_char(create_datetime, 'DDMMYYYY') || coalesce(operatorid, '');
  if combined then
    open h for select hd || case when kind = 'CDSL-EASIEST' then '~' || a.DPAccounts_DPID || a.DPAccounts_ClientID else '' end as "FileName";
    open d for select tp as "TP", a.DPAccounts_DPID || a.DPAccounts_ClientID as "BOID", DematTransactions_DPIDT || DematTransactions_ClientIDT as "CtrBOID",
      DematTransactions_ISIN as "ISIN", DematTransactions_Quantity::numeric(18,3)::varchar as "Qty", to_char(execdate, 'DDMMYYYY') as "ExecDt",
      DematTransactions_SlipNumber as "SlipNo" from demat_rows(accid, batch_num);
    return next h; return next d; return;
  end if;
  open t for select '99' || lpad(n::text, 5, '0') as rt;
  open d for select '02'::varchar as rt, tp, a.DPAccounts_DPID || a.DPAccounts_ClientID as bo, rpad(coalesce(DematTransactions_DPIDT || DematTransactions_ClientIDT, ''), 16) as cbo,
      rpad(DematTransactions_ISIN, 12) as isin, lpad(((DematTransactions_Quantity * 1000)::bigint)::text, 15, '0') as qty, to_char(execdate, 'DDMMYYYY') as ed,
      lpad(coalesce(DematTransactions_SlipNumber, ''), 10, '0') as slip
    from demat_rows(accid, batch_num);
  open h for select '01' || hd as rt;
  open f for select case when kind like '%Ekool' then 'EKOOL_' || a.DPAccounts_DPID || a.DPAccounts_ClientID || '_' || batch_num
    else '18' || substr(a.DPAccounts_DPID, 3, 6) || '.' || to_char(create_datetime, 'DDMMYYYY') || '.' || batch_num end as "FileName";
  return next t; return next d; return next h; return next f;
end $$;

create or replace function sp_Show_DematBatchSummary(accid int, dpid varchar, transdate timestamp, type varchar) returns setof refcursor language plpgsql as $$
declare g refcursor; b refcursor; t refcursor; dp varchar := case when dpid like 'IN%' then 'NSDL' else 'CDSL' end;
begin
  open g for select DematTransactions_BatchNumber as "BatchNumber", DematTransactions_SlipNumber as "SlipNumber", coalesce(DematTransactions_BatchType, dp) as "BatchType",
      DematTransactions_TransactionType as "TransactionType", DematTransactions_SettlementNumberS || DematTransactions_SettlementTypeS as "Settlement",
      DematTransactions_ISIN as "ISIN", DematTransactions_Quantity as "Quantity", DematTransactions_DPIDT || DematTransactions_ClientIDT as "Target",
      DematTransactions_ID || '~' || dp || '~' || DematTransactions_TransactionType || '~' || coalesce(DematTransactions_SettlementNumberS, '') as "BatchKey"
    from Trans_DematTransactions where DematTransactions_OwnAccountS = accid::varchar and DematTransactions_Date::date = transdate::date
      and DematTransactions_Type = case when type = '2' then 'POA' else 'TR' end
    order by DematTransactions_ID;
  open b for select coalesce(max(DematTransactions_BatchNumber::int), 0) + 1 as "NextBatch" from demat_dp_rows(accid);
  open t for select DPAccounts_AccountType from Master_DPAccounts where DPAccounts_ID = accid;
  return next g; return next b; return next t;
end $$;

create or replace function sp_Export_NsdlDematTransaction1(userid int, accid int, transdate timestamp, execdate timestamp, param_batch varchar, batch_num varchar,
  slip_mi varchar, slip_intra varchar, slip_intrapp varchar, slip_inter varchar, slip_is varchar, create_datetime timestamp, version varchar, dpid varchar)
returns setof refcursor language sql as $$
select demat_nsdl('NSDL', accid, execdate, param_batch, batch_num, create_datetime, slip_mi, slip_intra, slip_intrapp, slip_inter, slip_is, '') $$;

create or replace function sp_Export_NsdlDematTransaction_EKool(userid int, accid int, transdate timestamp, execdate timestamp, param_batch varchar, batch_num varchar,
  slip_mi varchar, slip_intra varchar, slip_intrapp varchar, slip_inter varchar, slip_is varchar, create_datetime timestamp, version varchar, dpid varchar)
returns setof refcursor language sql as $$
select demat_nsdl('NSDL-EKOOL', accid, execdate, param_batch, batch_num, create_datetime, slip_mi, slip_intra, slip_intrapp, slip_inter, slip_is, '') $$;

create or replace function Export_SpeedE_Transaction1(userid int, dpid varchar, accid int, transdate timestamp, execdate timestamp, param_batch varchar, batch_num varchar,
  slip_mi varchar, slip_intra varchar, slip_intrapp varchar, slip_inter varchar, slip_is varchar, create_datetime timestamp, version varchar)
returns setof refcursor language sql as $$
select demat_nsdl('SPEED-E', accid, execdate, param_batch, batch_num, create_datetime, slip_mi, slip_intra, slip_intrapp, slip_inter, slip_is, '') $$;

create or replace function Export_SpeedE_ClearingMember_Transaction(userid int, dpid varchar, accid int, cmbpid varchar, transdate timestamp, execdate timestamp, param_batch varchar,
  batch_num varchar, slip_mi varchar, slip_intra varchar, slip_intrapp varchar, slip_inter varchar, slip_is varchar, create_datetime timestamp, version varchar)
returns setof refcursor language sql as $$
select demat_nsdl('SPEED-E', accid, execdate, param_batch, batch_num, create_datetime, slip_mi, slip_intra, slip_intrapp, slip_inter, slip_is, cmbpid) $$;

create or replace function sp_Export_CdslDematTransaction(userid int, accid int, dpid varchar, clientid varchar, transdate timestamp, execdate timestamp, param_batch varchar,
  batch_num varchar, slip_num varchar, operatorid varchar, type varchar, create_datetime timestamp, exporttype varchar, segmentid int)
returns setof refcursor language sql as $$
select demat_cdsl(case when type like '%~E' then 'CDSL-EASIEST' else 'CDSL' end, exporttype = 'C' or type like '%~E', accid, split_part(type, '~', 1), execdate,
  param_batch, batch_num, slip_num, operatorid, create_datetime) $$;

create or replace function sp_Export_CdslDematTransaction_Ekool(userid int, accid int, dpid varchar, clientid varchar, transdate timestamp, execdate timestamp, param_batch varchar,
  batch_num varchar, slip_num varchar, operatorid varchar, type varchar, create_datetime timestamp)
returns setof refcursor language sql as $$
select demat_cdsl('CDSL-Ekool', false, accid, type, execdate, param_batch, batch_num, slip_num, operatorid, create_datetime) $$;

create or replace function sp_Export_POATransaction1(userid int, accid int, dpid varchar, sourcedp varchar, transdate timestamp, execdate timestamp, param_batch varchar,
  batch_num varchar, slip_num varchar, operatorid varchar, create_datetime timestamp, version varchar, filetype varchar)
returns setof refcursor language plpgsql as $$
begin
  if sourcedp = 'NSDL' then
    return query select demat_nsdl('POA-' || coalesce(nullif(filetype, ''), 'NSDL'), accid, execdate, param_batch, batch_num, create_datetime, slip_num, slip_num, slip_num, slip_num, slip_num, '');
  else
    return query select demat_cdsl('POA-' || filetype, true, accid, '01', execdate, param_batch, batch_num, split_part(slip_num, '~', 1), operatorid, create_datetime);
  end if;
end $$;

create or replace function UDIFF_NSDL_BATCH_POA(userid int, accid int, dpid varchar, sourcedp varchar, transdate timestamp, execdate timestamp, param_batch varchar,
  batch_num varchar, slip_num varchar, operatorid varchar, create_datetime timestamp, version varchar, filetype varchar, systemdatetime varchar)
returns setof refcursor language plpgsql as $$
declare n int := demat_mark(accid, param_batch, batch_num, 'POA-UDIFF', execdate, slip_num, slip_num, slip_num, slip_num, slip_num); c refcursor;
begin
  if n < 0 then return next demat_exists(); return; end if;
  open c for select batch_num as "Batch Number", row_number() over (order by DematTransactions_ID) as "Line Number", demat_code(DematTransactions_TransactionType) as "Transaction Type",
      dpid as "DP ID", DPAccounts_ClientID as "Client ID", DematTransactions_ISIN as "ISIN", DematTransactions_Quantity::numeric(18,3) as "Quantity",
      to_char(execdate, 'DD-MM-YYYY') as "Execution Date", DematTransactions_DPIDT as "Target DP ID", DematTransactions_ClientIDT as "Target Client ID",
      DematTransactions_SettlementNumberS as "Settlement Number", DematTransactions_SlipNumber as "Slip Number"
    from demat_rows(accid, batch_num) join Master_DPAccounts on DPAccounts_ID = accid;
  return next c;
end $$;

create or replace function Insert_ExportFiles_Demat(userid int, segid int, file_type varchar, file_name varchar, batch_number varchar, dpid varchar, file_path varchar)
returns void language sql as $$
insert into Trans_ExportFiles (ExportFiles_Segment, ExportFiles_Type, ExportFiles_Name, ExportFiles_Path, ExportFiles_CreateUser, ExportFiles_CreateDateTime, ExportFiles_BatchNumber, ExportFiles_DPID)
values (segid, file_type, file_name, file_path, userid, now(), batch_number, dpid) $$;

-- NSDL eDIS: the day's EDIS instructions get the slip; header (01) and details (02) lines, then the file name
create or replace function Export_NSDLeDIS(companyid varchar, finyear varchar, segmentid int, payindate date, execdate date, mastersegid int, slipnum varchar, createuser int)
returns setof refcursor language plpgsql as $$
declare d refcursor; f refcursor; n int;
begin
  update Trans_DematTransactions set DematTransactions_SlipNumber = slipnum, DematTransactions_ExecDate = execdate, DematTransactions_BatchType = 'EDIS'
  where DematTransactions_Type = 'EDIS' and DematTransactions_CompanyID = companyid and DematTransactions_SegmentID = segmentid
    and DematTransactions_Date::date = payindate and DematTransactions_SlipNumber is null;
  select count(*) into n from Trans_DematTransactions where DematTransactions_Type = 'EDIS' and DematTransactions_CompanyID = companyid and DematTransactions_SlipNumber = slipnum;
  open d for select l as "Line" from (
    select 0 as o, '01' || rpad(slipnum, 10) || lpad(n::text, 5, '0') || to_char(execdate, 'YYYYMMDD') as l where n > 0
    union all
    select DematTransactions_ID, '02' || rpad(coalesce(DematTransactions_DPIDT, ''), 8) || rpad(coalesce(DematTransactions_ClientIDT, ''), 8) || rpad(DematTransactions_ISIN, 12)
      || lpad(((DematTransactions_Quantity * 1000)::bigint)::text, 15, '0') || rpad(coalesce(DematTransactions_SettlementNumberS, ''), 7)
    from Trans_DematTransactions where DematTransactions_Type = 'EDIS' and DematTransactions_CompanyID = companyid and DematTransactions_SlipNumber = slipnum) x order by o;
  open f for select 'EDIS_' || slipnum || '_' || to_char(payindate, 'YYYYMMDD') as "FileName";
  return next d; return next f;
end $$;
