-- Corporate-action adjustments and the trade-change (CLD) export.
-- Adjustment: the company's trades of the asset (Master_Equity series) in the segment and settlement dated before the
-- ex-date; bonus/split (type B): quantity * factor, price / factor; dividend (type D): price * factor.
-- GenerateType G makes the adjustment (once per trade, type and ex-date), U takes back the one made before.
create or replace function corporateaction_adjust(p_type char, p_company varchar, p_segment int, p_settno varchar, p_setttype varchar,
    p_asset int, p_factor numeric, p_exdate date, p_user int, p_generate varchar) returns table("Result" varchar) language plpgsql as $$
declare n int;
begin
    if p_generate = 'U' then
        update Trans_ExchangeTrades set ExchangeTrades_Quantity = CorporateActionAdj_OldQuantity, ExchangeTrades_Price = CorporateActionAdj_OldPrice
        from Trans_CorporateActionAdj
        where CorporateActionAdj_TradeID = ExchangeTrades_ID and CorporateActionAdj_Type = p_type and CorporateActionAdj_ExDate = p_exdate
            and ExchangeTrades_CompanyID = p_company and ExchangeTrades_Segment = p_segment and ExchangeTrades_SettlementNumber = p_settno
            and ExchangeTrades_SettlementType = p_setttype and ExchangeTrades_ProductSeriesID = p_asset;
        get diagnostics n = row_count;
        delete from Trans_CorporateActionAdj a using Trans_ExchangeTrades
        where a.CorporateActionAdj_TradeID = ExchangeTrades_ID and a.CorporateActionAdj_Type = p_type and a.CorporateActionAdj_ExDate = p_exdate
            and ExchangeTrades_CompanyID = p_company and ExchangeTrades_Segment = p_segment and ExchangeTrades_SettlementNumber = p_settno
            and ExchangeTrades_SettlementType = p_setttype and ExchangeTrades_ProductSeriesID = p_asset;
        return query select (case when n = 0 then 'No adjustment found to take back!' else 'Adjustment taken back for ' || n || ' trade(s).' end)::varchar;
        return;
    end if;
    if p_factor is null or p_factor <= 0 then
        return query select 'Adjustment factor must be more than zero!'::varchar;
        return;
    end if;
    with ins as (insert into Trans_CorporateActionAdj (CorporateActionAdj_TradeID, CorporateActionAdj_Type, CorporateActionAdj_ExDate,
        CorporateActionAdj_Factor, CorporateActionAdj_OldQuantity, CorporateActionAdj_OldPrice, CorporateActionAdj_CreateUser, CorporateActionAdj_CreateDateTime)
        select ExchangeTrades_ID, p_type, p_exdate, p_factor, ExchangeTrades_Quantity, ExchangeTrades_Price, p_user, now()
        from Trans_ExchangeTrades
        where ExchangeTrades_CompanyID = p_company and ExchangeTrades_Segment = p_segment and ExchangeTrades_SettlementNumber = p_settno
            and ExchangeTrades_SettlementType = p_setttype and ExchangeTrades_ProductSeriesID = p_asset and ExchangeTrades_TradeDate < p_exdate
            and not exists (select 1 from Trans_CorporateActionAdj where CorporateActionAdj_TradeID = ExchangeTrades_ID
                and CorporateActionAdj_Type = p_type and CorporateActionAdj_ExDate = p_exdate)
        returning CorporateActionAdj_TradeID)
    update Trans_ExchangeTrades set
        ExchangeTrades_Quantity = case when p_type = 'B' then ExchangeTrades_Quantity * p_factor else ExchangeTrades_Quantity end,
        ExchangeTrades_Price = case when p_type = 'B' then ExchangeTrades_Price / p_factor else ExchangeTrades_Price * p_factor end,
        ExchangeTrades_ModifyUser = p_user, ExchangeTrades_ModifyDateTime = now()
    where ExchangeTrades_ID in (select CorporateActionAdj_TradeID from ins);
    get diagnostics n = row_count;
    return query select (case when n = 0 then 'No trades found to adjust!'
        else (case when p_type = 'B' then 'Bonus/Split' else 'Dividend' end) || ' adjustment done for ' || n || ' trade(s).' end)::varchar;
end $$;

create or replace function Process_CorporateActionAdjChangeBonusSplit(FinYear varchar, Companyid varchar, Segment int, Settno varchar,
    SettType varchar, Assetid int, AdjustmentFactor numeric, ExDate date, ExchangeSegmentid int, CreatUser int, GenerateType varchar)
returns table("Result" varchar) language sql as $$
    select * from corporateaction_adjust('B', Companyid, Segment, Settno, SettType, Assetid, AdjustmentFactor, ExDate, CreatUser, GenerateType)
$$;

create or replace function Process_CorporateActionAdjForDividend(FinYear varchar, Companyid varchar, Segment int, Settno varchar,
    SettType varchar, Assetid int, AdjustmentFactor numeric, ExDate date, ExchangeSegmentid int, CreatUser int, GenerateType varchar)
returns table("Result" varchar) language sql as $$
    select * from corporateaction_adjust('D', Companyid, Segment, Settno, SettType, Assetid, AdjustmentFactor, ExDate, CreatUser, GenerateType)
$$;

-- Trade-change (CLD) export: the company's trades of the trade date whose client was changed (ExchangeTrades_OldCustomerID)
-- and not yet sent (exchangetrades_tradechangeacceptedbyexchange holds the two-digit file code once downloaded).
-- [0] header: TMCODE,file date (DDMMYYYY),record count; [1] one line a trade: trade number,trade date,symbol,series,
-- buy/sell,quantity,price,original client code,new client code; [2] exchangetrades_id; [3] filedate, filecode, filedatetime.
create or replace function Sp_TradeChangeExport(Company varchar, Tradedate date, segment int) returns setof refcursor language plpgsql as $$
declare c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor;
begin
    drop table if exists tmp_cld;
    create temp table tmp_cld on commit drop as
    select ExchangeTrades_ID id, ExchangeTrades_TradeNumber tradeno, to_char(ExchangeTrades_TradeDate, 'DD-MM-YYYY') tdate,
        coalesce(Equity_TickerSymbol, '') symbol, coalesce(Equity_Series, '') series, ExchangeTrades_BuySell buysell,
        ExchangeTrades_Quantity::numeric(18,0) quantity, ExchangeTrades_Price::numeric(18,2) price,
        coalesce(o.cnt_UCC, '') oldclientcode, coalesce(n.cnt_UCC, '') newclientcode
    from Trans_ExchangeTrades
        left join Master_Equity on Equity_SeriesID = ExchangeTrades_ProductSeriesID
        left join tbl_master_contact o on o.cnt_internalId = ExchangeTrades_OldCustomerID
        left join tbl_master_contact n on n.cnt_internalId = ExchangeTrades_CustomerID
    where ExchangeTrades_CompanyID = Company and ExchangeTrades_Segment = segment and ExchangeTrades_TradeDate::date = Tradedate
        and ExchangeTrades_OldCustomerID <> ExchangeTrades_CustomerID and exchangetrades_tradechangeacceptedbyexchange is null;
    open c0 for select coalesce((select trim(exch_TMCode) from tbl_master_companyExchange where exch_compId = Company and exch_internalId = segment), '') "TMCODE",
        to_char(Tradedate, 'DDMMYYYY') filedate, (select count(*) from tmp_cld) records;
    open c1 for select tradeno, tdate, symbol, series, buysell, quantity, price, oldclientcode, newclientcode from tmp_cld order by tradeno;
    open c2 for select id exchangetrades_id from tmp_cld;
    open c3 for select to_char(Tradedate, 'DDMMYYYY') filedate,
        lpad((coalesce((select max(exchangetrades_tradechangeacceptedbyexchange::int) from Trans_ExchangeTrades where ExchangeTrades_CompanyID = Company
            and ExchangeTrades_Segment = segment and ExchangeTrades_TradeDate::date = Tradedate), 0) + 1)::text, 2, '0') filecode,
        to_char(now(), 'YYYYMMDDHH24MISS') filedatetime;
    return next c0; return next c1; return next c2; return next c3;
end $$;
