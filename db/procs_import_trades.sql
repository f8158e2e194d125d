-- Trade file CSV (EDF trades and opening trades alike): a header line, then one trade a line, comma-separated, no quotes:
-- TradeNumber,TradeDate (yyyy-mm-dd),ClientCode (UCC),Symbol,Series,BuySell (B/S),Quantity,Price,SettlementNumber,SettlementType
-- e.g. 5001,2026-04-02,UCC01,INFY,EQ,B,100,1450.50,2026001,N (client by tbl_master_contact.cnt_UCC, product by Master_Equity symbol+series)

create or replace function import_trades_file(p_path varchar, p_company varchar, p_segment int, p_user int, p_opening char,
    p_reimport char, p_delete char, p_lock date, p_expire date) returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor; c3 refcursor; txt text; msg text; n_del int := 0; n_ins int;
begin
    begin
        txt := pg_read_file(p_path);
        drop table if exists tmp_trades;
        create temp table tmp_trades on commit drop as
        select f[1]::varchar tradeno, f[2]::date tradedate, f[3]::varchar ucc, f[4]::varchar symbol, f[5]::varchar series,
            upper(f[6])::char(1) buysell, f[7]::numeric qty, f[8]::numeric price, f[9]::varchar settno, f[10]::varchar setttype,
            (select cnt_internalId from tbl_master_contact where cnt_UCC = f[3] limit 1) custid,
            (select Equity_SeriesID from Master_Equity where Equity_TickerSymbol = f[4] and Equity_Series = f[5] limit 1) seriesid
        from (select string_to_array(regexp_replace(l, '\s', '', 'g'), ',') f
              from regexp_split_to_table(txt, E'\n') with ordinality t(l, n) where n > 1 and trim(l, E' \r\t') <> '') x;
    exception when others then
        msg := 'ERROR: ' || replace(sqlerrm, '''', '');
    end;
    if msg is null then
        if exists (select 1 from tmp_trades where tradedate <= p_lock) then
            msg := 'LOCKED: the file holds trades dated on or before ' || p_lock;
        elsif exists (select 1 from tmp_trades where tradedate > p_expire) then
            msg := 'EXPIRED: the licence does not cover trades after ' || p_expire;
        end if;
    end if;
    if msg is not null then
        open c1 for select msg as "Result";
        open c2 for select 1 where false;
        open c3 for select 1 where false;
        return next c1; return next c2; return next c3; return;
    end if;
    if p_delete = 'Y' or p_reimport = 'Y' or p_opening = 'Y' then
        delete from Trans_ExchangeTrades e using tmp_trades t where ExchangeTrades_CompanyID = p_company
            and ExchangeTrades_Segment = p_segment and ExchangeTrades_TradeNumber = t.tradeno and ExchangeTrades_TradeDate = t.tradedate;
        get diagnostics n_del = row_count;
    end if;
    if p_delete = 'Y' then
        open c1 for select n_del || ' trades deleted' as "Result";
        return next c1; return;
    end if;
    insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeNumber, ExchangeTrades_TradeDate,
        ExchangeTrades_CustomerID, ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price,
        ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType, ExchangeTrades_IsOpening, ExchangeTrades_ModifyUser, ExchangeTrades_ModifyDateTime)
    select p_company, p_segment, tradeno, tradedate, custid, seriesid, buysell, qty, price, settno, setttype, p_opening, p_user, now()
    from tmp_trades t where custid is not null and seriesid is not null and not exists (select 1 from Trans_ExchangeTrades
        where ExchangeTrades_CompanyID = p_company and ExchangeTrades_Segment = p_segment and ExchangeTrades_TradeNumber = t.tradeno
        and ExchangeTrades_TradeDate = t.tradedate);
    get diagnostics n_ins = row_count;
    open c1 for select count(*) as "Trades In File", n_ins as "Imported", n_del as "Replaced",
        count(*) filter (where custid is null) as "Missing Client", count(*) filter (where seriesid is null) as "Missing Product" from tmp_trades;
    open c2 for select ucc as "Client Code", count(*) as "Trades" from tmp_trades where custid is null group by ucc order by ucc;
    open c3 for select symbol as "Symbol", series as "Series", count(*) as "Trades" from tmp_trades where seriesid is null
        group by symbol, series order by symbol, series;
    return next c1; return next c2; return next c3;
end $$;

create or replace function import_edf_trades(filepath varchar, modifyuser int, excsegmt int, companyid varchar, lcktradedate date,
    expiredate date, reimport char, "delete" char) returns setof refcursor language sql as $$
    select import_trades_file(filepath, companyid, excsegmt, modifyuser, 'N', reimport, "delete", lcktradedate, expiredate) $$;

create or replace function import_openingtrades_edf(filepath varchar, companyid varchar, segmentid int, modifyuser int)
    returns setof refcursor language sql as $$
    select import_trades_file(filepath, companyid, segmentid, modifyuser, 'Y', 'N', 'N', null, null) $$;
