/*
 * Builds a pipe-delimited client registration file for the logged-in user's company and exchange
 * segment, logs it in Trans_ExportFiles and streams it back on request. The set of clients comes
 * from one of two places: the browser's AJAX callback (RaiseCallbackEvent) puts a comma-separated
 * id list into the session key behind data, or, when "all" is chosen, GenerateUCC queries every
 * client registered since the agreement date. GenerateUCC then reads each client's contact, bank,
 * depository, identity and contact-person rows, checks required fields, and adds one line per
 * valid client to Client. The lines are written to
 * ExportFiles/UCI/UCI_<yyyyMMdd>_<type><batch>.txt, and the relative path is kept in ViewState. A
 * later Download postback finds that log row again by name, path, user, segment and today's date,
 * and sends the file.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Configuration;
using System.Collections;
using DevExpress.Web.ASPxEditors;
using System.IO.Compression;
using System.Web.Profile;

public partial class management_BSE_UCCUpload : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Selected client ids, kept in session so that a value set during an AJAX callback is still
    /// there on the later Save postback. GenerateUCC reads it, overwrites it in "all" mode and
    /// clears it to null after a file is written.
    /// </summary>
    private string data
    {
        get { return (string)Session["UCCUpload_data"]; }
        set { Session["UCCUpload_data"] = value; }
    }
    /// <summary>
    /// Relative path of the last generated file, kept in ViewState so the Download postback can
    /// match the same Trans_ExportFiles row that the Save postback inserted.
    /// </summary>
    private string savefilepath
    {
        get { return (string)ViewState["savefilepath"]; }
        set { ViewState["savefilepath"] = value; }
    }
    /// <summary>
    /// Physical path of the file being written. It is set and used only inside GenerateUCC.
    /// </summary>
    private string path;
    /// <summary>
    /// Trans_ExportFiles row id found by Download_Click. It stays null when no row matches.
    /// </summary>
    private string id;
    private string Instruments;
    private string Segment;
    private string SegmentID;
    /// <summary>
    /// File name and relative path read back from the log row by Download_Click. DownloadExportFile
    /// builds the physical path from idfilepath.
    /// </summary>
    private string idfilename = string.Empty;
    private string idfilepath = string.Empty;

    /// <summary>
    /// One database helper per page instance, built from the DBConnectionDefault connection string.
    /// Every query in the page goes through it.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    private string filename = "";
    /// <summary>
    /// Supplies the date edit format string that Page_Load assigns to both date editors.
    /// </summary>
    private Converter OConvert = new Converter();
    /// <summary>
    /// Output lines for the file, one per client that passes validation. It is a plain field, so it
    /// starts empty on every request.
    /// </summary>
    private ArrayList Client = new ArrayList();

    /// <summary>
    /// Runs on every request, including callbacks. It wires up client scripts, registers the
    /// CallServer callback function and resolves the current segment name. The date defaults are
    /// set only on the first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The "all segments" radio button and its row are hidden on every load. The
        // rdbSegAll.Checked branches in GenerateUCC therefore depend on whatever state the control
        // keeps.
        rdbSegAll.Visible = false;
        td_both.Visible = false;
        // Client-side handlers that switch between all and selected clients or segments. The
        // functions they name live in the page markup.
        rdInstrumentAll.Attributes.Add("OnClick", "rdbtnSegAll('Client')");
        rdInstrumentSelected.Attributes.Add("OnClick", "rdbtnSelected('Client')");
        rdbSegAll.Attributes.Add("OnClick", "rdbtnSegment('A')");
        rdbSegSelected.Attributes.Add("OnClick", "rdbtnSegment('S')");
        txtAgreDate.EditFormatString = OConvert.GetDateFormat("Date");
        txtFromDate.EditFormatString = OConvert.GetDateFormat("Date");
        // Each keystroke in the selection box asks the client script for "SearchExchangeClients"
        // matches.
        txtSelectionID.Attributes.Add("onkeyup", "showOptions(this,'SearchExchangeClients',event)");
        // A missing userid in session makes the page emit a SignOff() call. Server processing
        // still continues after this.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // Builds a JavaScript function CallServer(arg, context) that posts arg to
        // RaiseCallbackEvent. The string from GetCallbackResult is then delivered to the page's
        // ReceiveServerData function.
        string callbackReference = this.Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string callServerScript = "function CallServer(arg, context){ " + callbackReference + ";}";
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callServerScript, true);

        // The derived table labels each of the company's exchange memberships as "<exchange short
        // name>-<segment id>", or as the membership type when no exchange row exists. It then
        // keeps only the label equal to the segment name of the user's last segment. Column 1 is
        // the internal id and column 2 is that label.
        DataTable dtSegment = oDBEngine.GetDataTable("(select exch_compId,exch_internalId,isnull((select exh_shortName from tbl_master_Exchange where exh_cntId=tbl_master_companyExchange.exch_exchId)+'-'+exch_segmentId,exch_membershiptype) as Comp from tbl_master_companyExchange where exch_compid='" + Session["LastCompany"].ToString() + "') as D", "*", "Comp in(select seg_name from tbl_master_segment where seg_id=" + Session["userlastsegment"].ToString() + ")");
        if (dtSegment.Rows.Count > 0)
        {
            SegmentID = dtSegment.Rows[0][1].ToString();
            // Segment feeds the BSE-CM and BSE-FO record choice in GenerateUCC. If no row matches,
            // it stays null and neither segment-specific layout is used.
            Segment = dtSegment.Rows[0][2].ToString();
            litSegment.InnerText = dtSegment.Rows[0][2].ToString();
        }
        // The PageLoad() script and the default dates are applied only on the first GET, so
        // postbacks keep the user's chosen dates.
        if (!IsPostBack)
        {
            ClientScript.RegisterStartupScript(typeof(Page), "Today", "<script>PageLoad();</script>");
            txtFromDate.Value = DateTime.Today;
            txtAgreDate.Value = DateTime.Today;
        }
    }

    /// <summary>
    /// Save button: every step of the work is done in GenerateUCC.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        GenerateUCC();
    }

    /// <summary>
    /// Returns the session value as it stands after RaiseCallbackEvent. For commands that do not
    /// set it, this is whatever an earlier request left there.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// Parses "command~item1,item2,..." where each item is "value;label". It joins the part of each
    /// item before ';' into a list. Example: "Client~C001;A,C002;B" gives "C001,C002". Only the
    /// "Client" and "Segment" commands store the list in session data.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] arguments = eventArgument.ToString().Split('~');
        string ids = "";
        // "ComboChange" returns at once and leaves data unchanged.
        if (arguments[0] == "ComboChange")
        {
            return;
        }
        // Any other command needs a second '~' section. Without one, arguments[1] is out of range.
        string[] items = arguments[1].Split(',');
        for (int index = 0; index < items.Length; index++)
        {
            string[] parts = items[index].Split(';');
            // "Clients" keeps only the text before the first '-' of each value and quotes it. For
            // example, "C001-Name;x" contributes 'C001'.
            if (arguments[0] == "Clients")
            {
                string code = parts[0].Split('-')[0];
                if (ids == "")
                    ids = "'" + code + "'";
                else
                    ids = ids + ",'" + code + "'";
            }
            else if (arguments[0] == "SettlementType")
            {
                // "SettlementType" quotes each value whole.
                if (ids == "")
                    ids = "'" + parts[0] + "'";
                else
                    ids = ids + ",'" + parts[0] + "'";
            }
            else
            {
                // Every other command, "Client" and "Segment" included, joins the values without
                // quotes.
                if (ids == "")
                    ids = parts[0];
                else
                    ids = ids + "," + parts[0];
            }
        }
        // Instruments and Segment are plain fields, so these assignments last only for this
        // callback request. Only the session value in data reaches the later Save postback.
        if (arguments[0] == "Client")
        {
            Instruments = ids;
            data = ids;
            return;
        }
        if (arguments[0] == "Segment")
        {
            Segment = ids;
            data = ids;
        }
    }

    /// <summary>
    /// Resolves the client list, builds one record per client and writes the file. It reports
    /// failures through alert scripts. Every exit path except a fully successful run with no errors
    /// registers an alert. Each client passes through about twenty lookups before its line is
    /// assembled.
    /// </summary>
    protected void GenerateUCC()
    {
        string missingInfo = "";
        string errors = "";

        // In "all clients" mode the client list is rebuilt from the database, and any ids chosen
        // earlier through the callback are ignored.
        if (rdInstrumentAll.Checked)
        {
            DataTable dtClients = new DataTable();
            // Written as month/day/year without padding: month 3 and day 5 give "3/5/" followed by
            // the year. The queries pass it to CONVERT with style 101.
            string agreementDate = txtAgreDate.Date.Month.ToString() + "/" + txtAgreDate.Date.Day.ToString() + "/" + txtAgreDate.Date.Year.ToString();
            // Each row gives the internal id plus a display name of the form "First Middle
            // Last[UCC]". DISTINCT removes duplicates caused by several matching exchange
            // registrations.
            string clientFields = "distinct  cnt_internalId ,(isnull(rtrim(cnt_firstName),'') +' '+isnull(rtrim(cnt_middleName),'')+' '+isnull(rtrim(cnt_lastName),''))+'['+isnull(rtrim(cnt_UCC),'')+']' as Name";
            if (rdbSegAll.Checked)
            {
                // With all segments, a client qualifies if registered on the company's exchange
                // segments with internal id '1' or '2'. The registration date must be on or after
                // the agreement date.
                dtClients = oDBEngine.GetDataTable("tbl_master_contactexchange,tbl_master_contact", clientFields,
                    "crg_cntid=cnt_internalid  and crg_exchange in ((select exh_shortName+' '+ '-' +' '+exch_segmentId as SegmentName from tbl_master_companyExchange,tbl_master_Exchange where exch_internalId='2' and exch_compid='"
                    + Session["LastCompany"].ToString()
                    + "' and exh_cntId=exch_exchId),(select exh_shortName+' '+ '-' +' '+exch_segmentId as SegmentName from tbl_master_companyExchange,tbl_master_Exchange where exch_internalId='1' and exch_compid='"
                    + Session["LastCompany"].ToString()
                    + "' and exh_cntId=exch_exchId)) and (CAST(crg_regisDate AS datetime) >= CONVERT(varchar,'"
                    + agreementDate + "', 101)) ");
            }
            else
            {
                // With one segment, the exchange name is taken from the session's usersegid.
                // Convert.ToInt32 throws if that value is not numeric.
                dtClients = oDBEngine.GetDataTable("tbl_master_contactexchange,tbl_master_contact", clientFields,
                    "crg_cntid=cnt_internalid  and crg_exchange=(select exh_shortName+' '+ '-' +' '+exch_segmentId as SegmentName from tbl_master_companyExchange,tbl_master_Exchange where exch_internalId='"
                    + Convert.ToInt32(Session["usersegid"].ToString())
                    + "' and exch_compid='" + Session["LastCompany"].ToString()
                    + "' and exh_cntId=exch_exchId)  and (CAST(crg_regisDate AS datetime) >= CONVERT(varchar,'"
                    + agreementDate + "', 101))");
            }
            // Cleared first, so an empty query result leaves data null and leads to the "Client
            // not found" alert.
            data = null;
            if (dtClients.Rows.Count != 0)
            {
                string clientIds = "";
                for (int row = 0; row < dtClients.Rows.Count; row++)
                {
                    if (clientIds == "")
                        clientIds = dtClients.Rows[0][0].ToString();
                    else
                        clientIds = clientIds + "," + dtClients.Rows[row][0].ToString();
                    data = clientIds;
                }
            }
        }

        // Null here means either that no client was picked through the callback or that the "all"
        // query found nothing.
        if (data != null)
        {
            string[] clientList = data.ToString().Split(',');
            for (int index = 0; index < clientList.Length; index++)
            {
                // Doubling single quotes keeps an id containing an apostrophe from ending the SQL
                // string literal early.
                string clientId = clientList[index].ToString().Replace("'", "''");

                // Pulls one contact row with the fields the record needs. Address lines have
                // commas replaced by spaces. ClientType and Category are mapped by CASE
                // expressions from client type and legal status. Landline fields come from the
                // first non-Mobile phone row and MobNumber from the Mobile row. Dates use style
                // 103, giving dd/mm/yyyy. The ROC registration columns come from the client's
                // "Other" registration.
                DataTable dtContact = oDBEngine.GetDataTable("tbl_master_contact", "top 1 isnull(ltrim(rtrim(cnt_ucc)),'') as [ClientCode],isnull(ltrim(rtrim(cnt_firstname)),'')+' '+isnull(ltrim(rtrim(cnt_middlename)),'')+' '+isnull(ltrim(rtrim(cnt_lastname)),'')  as [ClientName] ,isnull(ltrim(rtrim(cnt_lastname)),'')  as [LastName] ,isnull(ltrim(rtrim(cnt_firstname)),'') as [FirstName] ,isnull(ltrim(rtrim(cnt_middlename)),'')  as [MiddleName] ,case when isnull(ltrim(rtrim(cnt_clienttype)),'')='' then 'CL' when isnull(ltrim(rtrim(cnt_clienttype)),'')='Pro Trading' then 'OWN' when isnull(ltrim(rtrim(cnt_clienttype)),'')='Pro Investment' then 'OWN' when isnull(ltrim(rtrim(cnt_clienttype)),'')='FI' then 'IN'  when isnull(ltrim(rtrim(cnt_clienttype)),'')='FII' then 'Institution' else 'CL' end as [ClientType] ,(select case when lgl_id = 21 then 'HUF'  when lgl_id = 37 then 'MF' when lgl_id = 47 then 'CO' when lgl_id = 48 then 'CO' when lgl_id = 3 then 'CO' when lgl_id= 1 then 'I'  when lgl_id = 20 then 'FII'  when lgl_id = 19 then 'IFI'   when lgl_id = 42 then 'OCB'  else 'O' end   from tbl_master_legalstatus where lgl_id=cnt_legalStatus ) as [Category],(select top 1 isnull(crg_Number,' ') from tbl_master_contactRegistration where crg_cntID=cnt_internalID and crg_type='Pancard') as [PanNo],(select top 1 eml_email from tbl_master_email where  eml_cntId=cnt_internalID and eml_type='Official') as [ClientEmail],(select top 1 replace(isnull(ltrim(rtrim(add_address1)),''),',',' ') from tbl_master_address where add_cntId=cnt_internalID) as Addres1,(select top 1 replace(isnull(ltrim(rtrim(add_address2)),''),',',' ') from tbl_master_address where add_cntId=cnt_internalID) as Addres2,(select top 1 replace(isnull(ltrim(rtrim(add_address3)),''),',',' ')  from tbl_master_address where add_cntId=cnt_internalID) as Addres3,(select top 1 isnull(ltrim(rtrim(city_name)),'') from tbl_master_City  where city_id in (select top 1 add_City from tbl_master_address where add_cntId=cnt_internalID)) as City,(select  top 1 isnull(ltrim(rtrim(state)),'') from tbl_master_state  where id in (select top 1 add_state from tbl_master_address where add_cntId=cnt_internalID)) as State,(select top 1 isnull(ltrim(rtrim(cou_country)),'') from tbl_master_country  where cou_id in (select top 1 add_country from tbl_master_address where add_cntId=cnt_internalID)) as Country,(select  top 1 isnull(ltrim(rtrim(add_pin)),'') from tbl_master_address where add_cntId=cnt_internalID) as Pin,(select top 1  isnull(ltrim(rtrim(phf_countryCode)),'') from tbl_master_phonefax  where phf_cntId=cnt_internalID and phf_type<>'Mobile') as [ISDCode],(select top 1  isnull(ltrim(rtrim(phf_areaCode)),'') from tbl_master_phonefax  where phf_cntId=cnt_internalID and phf_type<>'Mobile') as [STDCode],(select top 1  isnull(ltrim(rtrim(phf_phoneNumber)),'') from tbl_master_phonefax  where phf_cntId=cnt_internalID and phf_type<>'Mobile') as [TelephoneNumber],(select top 1  isnull(ltrim(rtrim(phf_phoneNumber)),'') from tbl_master_phonefax  where phf_cntId=cnt_internalID and phf_type='Mobile') as [MobNumber], isnull(CONVERT(VARCHAR(10), cnt_dOB, 103),' ')  as DateOfBirth,(select top 1  isnull(CONVERT(VARCHAR(10), crg_regisDate, 103),' ') from tbl_master_contactExchange  where crg_cntID=cnt_internalID and crg_exchange in (select exh_shortName+' '+ '-' +' '+exch_segmentId as SegmentName from tbl_master_companyExchange,tbl_master_Exchange where  exch_compid='" + Session["LastCompany"].ToString() + "' and exh_cntId=exch_exchId)) as ClientAgrementDate,(select top 1 isnull(crg_Number,' ') from tbl_master_contactRegistration where crg_cntID=cnt_internalID and crg_type='Other' and crg_registrationAuthority='ROC') as  RegNo,(select top 1 isnull(crg_registrationAuthority,' ') from tbl_master_contactRegistration where crg_cntID=cnt_internalID and crg_type='Other' and crg_registrationAuthority='ROC') as  RegAuthority,(select top 1 isnull(crg_place,' ') from tbl_master_contactRegistration where crg_cntID=cnt_internalID and crg_type='Other' and crg_registrationAuthority='ROC') as  RegPlace,(select top 1 isnull(CONVERT(VARCHAR(10), cnt_dOB, 103),' ') from tbl_master_contactRegistration where crg_cntID=cnt_internalID and crg_type='Other' and crg_registrationAuthority='ROC') as RegistrationDate", "cnt_internalID='" + clientId + "'");
                // Uses only the client's Default DP account. The depository name is "NSDL" when
                // the DP code starts with "IN" and "CDSL" otherwise.
                DataTable dtDepository = oDBEngine.GetDataTable("tbl_master_contactDPDetails", "top 1 dpd_dpCode as dipositoryID,(case when dpd_dpcode like 'IN%' then 'NSDL' else 'CDSL' end) as DipositoryName ,dpd_ClientId as  BenOwnerAccNo", "dpd_cntID='" + clientId + "' and LTRIM(rtrim(dpd_accounttype))='Default'");
                // Uses the Default bank account. The account type is reduced to Saving, Current or
                // Others, and the branch text joins bank name, branch name and MICR number.
                DataTable dtBank = oDBEngine.GetDataTable("tbl_trans_contactBankDetails ,tbl_master_Bank ", " top 1 tbl_master_Bank.bnk_bankName AS BankName,(tbl_master_Bank.bnk_bankName + ' ' + tbl_master_Bank.bnk_branchName + ' ' + tbl_master_Bank.bnk_micrno ) AS BranchAdress, case when tbl_trans_contactBankDetails.cbd_accountType='Saving' then 'Saving' when tbl_trans_contactBankDetails.cbd_accountType='Current' then 'Current'  else 'Others' end AS AccountType, tbl_trans_contactBankDetails.cbd_accountNumber AS AccountNumber ", "(tbl_trans_contactBankDetails.cbd_cntId ='" + clientId + "') and  tbl_master_Bank.bnk_id=tbl_trans_contactBankDetails.cbd_bankCode and ltrim(rtrim(tbl_trans_contactBankDetails.cbd_accountCategory))='Default'");
                // Participant scheme codes from the client's registrations on the current segment.
                // Only the first distinct value is used below.
                DataTable dtScheme = oDBEngine.GetDataTable("tbl_master_contactexchange,tbl_master_contact", "distinct isnull(crg_ParticipantSchemeCode,'') as crg_ParticipantSchemeCode",
                    "crg_cntID=cnt_internalID and cnt_internalID='" + clientId
                    + "' and crg_exchange in (select exh_shortName+' '+ '-' +' '+exch_segmentId as SegmentName from tbl_master_companyExchange,tbl_master_Exchange where  exch_compid='"
                    + Session["LastCompany"].ToString()
                    + "' and exh_cntId=exch_exchId and exch_internalId='"
                    + Convert.ToInt32(Session["usersegid"].ToString()) + "') ");
                DataTable dtCmCode = oDBEngine.GetDataTable("tbl_master_companyexchange", "isnull(rtrim(exch_cmcode),'') as exch_cmcode",
                    "exch_compid='" + Session["LastCompany"].ToString() + "' and exch_internalid='" + Convert.ToInt32(Session["usersegid"].ToString()) + "'");
                DataTable dtCin = oDBEngine.GetDataTable("tbl_master_contactRegistration", "isnull(rtrim(crg_Number),'') as crg_Number", " crg_cntid='" + clientId + "'  and crg_type='CIN'");
                // The three single-value lookups are read at [0,0]. The code treats the text "n"
                // there as "no value".
                string[,] smsFacility = oDBEngine.GetFieldValue("tbl_master_phonefax", "isnull(rtrim(phf_SMSFacility),'2') as phf_SMSFacility", " phf_cntId='" + clientId + "' and phf_type='Mobile'", 1);
                string[,] emailFacility = oDBEngine.GetFieldValue("tbl_master_email", "isnull(rtrim(eml_facility),'2') as eml_facility", " eml_cntid='" + clientId + "'", 1);
                string[,] legalStatus = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_legalstatus", "cnt_internalid='" + clientId + "'", 1);
                DataTable dtPassport = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "'  and crg_type='Passport'");
                DataTable dtPan = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "'  and crg_type='Pancard'");
                DataTable dtMpCode = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "' and crg_type='MpCode'");
                DataTable dtVoterId = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "'  and crg_type='VoterId'");
                DataTable dtRationCard = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "'  and crg_type='RationCard'");
                DataTable dtDrivingLicense = oDBEngine.GetDataTable("tbl_master_contactRegistration", "crg_type,crg_Number,crg_place,isnull(CONVERT(VARCHAR(10), crg_Date, 103),' ') as  crg_Date", " crg_cntid='" + clientId + "' and crg_type='DrivingLicense'");
                // Contact persons are sorted by cp_status descending, and only the first row's
                // name reaches the record.
                DataTable dtContactPerson = oDBEngine.GetDataTable("tbl_master_contactperson A", "cp_contactId as ContactId,A.cp_name as name,(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Office') as Officephone,(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Residence') as Residencephone,(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Mobile') as Mobilephone,A.cp_Pan as ContactPan,isnull(('(O)'+(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Office')),'')+isnull(('(R)'+(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Residence')),'')+isnull(('(M)'+(select phf_phonenumber from tbl_master_phonefax where phf_cntId=A.cp_contactId and phf_type='Mobile')),'') as Phone,(select eml_email from tbl_master_email where eml_cntId=A.cp_contactId) as email,(select isnull(ltrim(rtrim(add_address1)),'') +' '+ isnull(ltrim(rtrim(add_address2)),'')+' '+ (select top 1 city_name from tbl_master_city  where city_id=tbl_master_address.add_city)+'-'+ isnull(ltrim(rtrim(add_pin)),'') +' ' +(select top 1 state from tbl_master_state where id=tbl_master_address.add_state)+' '+(select top 1 cou_country from tbl_master_country where cou_id=tbl_master_address.add_country) from tbl_master_address WHERE  add_cntId=A.cp_contactId ) as Address,(select deg_designation from tbl_master_designation where  deg_id=cp_designation)  as designation,ltrim(rtrim(cp_relationShip)) as cp_relationShip", "cp_agentInternalId='" + clientId + "' ORDER BY cp_status desc");

                string addressDetails = "";
                string registrationDetails = "";
                string passportDetails = "";
                string drivingLicenseDetails = "";
                string voterIdDetails = "";
                string rationCardDetails = "";
                string bankDetails = "";
                string depositoryDetails = "";
                string contactPersonDetails = "";
                string mpCode = "";
                string facility = "";
                string schemeCode = "";
                string cmCode = "";
                string cinNumber = "";
                string corporateFlag = "";

                // With a known legal status, ids in the fixed list set the flag to "Y" and all
                // others to "N". With no status the flag stays empty.
                if (legalStatus[0, 0] != "n")
                {
                    string status = legalStatus[0, 0];
                    if (status == "17" || status == "48" || status == "42" || status == "43" || status == "40" || status == "27" || status == "23" || status == "20" || status == "19" || status == "3" || status == "47")
                        corporateFlag = "Y";
                    else
                        corporateFlag = "N";
                }

                // A missing SMS or e-mail setting counts as "2", the same as the SQL ISNULL
                // default.
                if (smsFacility[0, 0] == "n")
                    smsFacility[0, 0] = "2";
                if (emailFacility[0, 0] == "n")
                    emailFacility[0, 0] = "2";

                // Sets the facility code from the two settings. SMS set with e-mail "2" gives "1",
                // e-mail set with SMS "2" gives "2", both set gives "3", and both "2" gives "4".
                if (smsFacility[0, 0] != "2" || emailFacility[0, 0] != "2")
                {
                    if (smsFacility[0, 0] != "2" && emailFacility[0, 0] == "2")
                        facility = "1";
                    if (smsFacility[0, 0] == "2" && emailFacility[0, 0] != "2")
                        facility = "2";
                    if (smsFacility[0, 0] != "2" && emailFacility[0, 0] != "2")
                        facility = "3";
                }
                else
                {
                    facility = "4";
                }

                // Every slot below starts with its own '|', so an empty value still takes its
                // place and the column count stays fixed.
                string participantSchemeCode = dtScheme.Rows.Count > 0 ? dtScheme.Rows[0]["crg_ParticipantSchemeCode"].ToString().Trim() : "";
                if (participantSchemeCode.Length > 0)
                    schemeCode = "|" + participantSchemeCode;
                else
                    schemeCode = "|";

                // The clearing member code is added only when the scheme code is longer than two
                // characters. Otherwise the slot is left empty.
                if (participantSchemeCode.Length > 2)
                {
                    if (dtCmCode.Rows[0]["exch_cmcode"].ToString().Trim().Length > 0)
                        cmCode = "|" + dtCmCode.Rows[0]["exch_cmcode"].ToString().Trim();
                    else
                        cmCode = "|";
                }
                else
                {
                    cmCode = "|";
                }

                if (dtCin.Rows.Count > 0)
                {
                    if (dtCin.Rows[0]["crg_Number"].ToString().Trim().Length > 0)
                        cinNumber = "|" + dtCin.Rows[0]["crg_Number"].ToString().Trim();
                    else
                        cinNumber = "|";
                }
                else
                {
                    cinNumber = "|";
                }

                // When the contact row is missing, addressDetails and registrationDetails stay
                // empty. The later block is also skipped, so this client gets neither a line nor
                // an error message.
                if (dtContact.Rows.Count != 0)
                {
                    DataRow contact = dtContact.Rows[0];
                    // Both address layouts produce the same number of fields. With a landline the
                    // order is Pin|STD|Telephone|Email|Mobile. With only a mobile, the STD slot is
                    // empty and the mobile number fills both the telephone and the mobile slot.
                    if (contact["TelephoneNumber"].ToString().Trim().Length > 0)
                    {
                        addressDetails = "|" + contact["ClientName"].ToString().Trim()
                            + "|" + contact["LastName"].ToString().Trim()
                            + "|" + contact["FirstName"].ToString().Trim()
                            + "|" + contact["MiddleName"].ToString().Trim()
                            + "|" + contact["Addres1"].ToString().Trim()
                            + " " + contact["Addres2"].ToString().Trim()
                            + " " + contact["Addres3"].ToString().Trim()
                            + "|" + contact["City"].ToString().Trim()
                            + "|" + contact["State"].ToString().Trim()
                            + "|" + contact["Country"].ToString().Trim()
                            + "|" + contact["Pin"].ToString().Trim()
                            + "|" + contact["STDCode"].ToString().Trim()
                            + "|" + contact["TelephoneNumber"].ToString().Trim()
                            + "|" + contact["ClientEmail"].ToString().Trim()
                            + "|" + contact["MobNumber"].ToString().Trim();
                    }
                    else if (contact["MobNumber"].ToString().Trim().Length > 0)
                    {
                        addressDetails = "|" + contact["ClientName"].ToString().Trim()
                            + "|" + contact["LastName"].ToString().Trim()
                            + "|" + contact["FirstName"].ToString().Trim()
                            + "|" + contact["MiddleName"].ToString().Trim()
                            + "|" + contact["Addres1"].ToString().Trim().Replace(",", " ")
                            + " " + contact["Addres2"].ToString().Trim().Replace(",", " ")
                            + " " + contact["Addres3"].ToString().Trim().Replace(",", " ")
                            + "|" + contact["City"].ToString().Trim()
                            + "|" + contact["State"].ToString().Trim()
                            + "|" + contact["Country"].ToString().Trim()
                            + "|" + contact["Pin"].ToString().Trim()
                            + "||" + contact["MobNumber"].ToString().Trim()
                            + "|" + contact["ClientEmail"].ToString().Trim()
                            + "|" + contact["MobNumber"].ToString().Trim();
                    }
                    else
                    {
                        // With neither number present, missingInfo is overwritten rather than
                        // appended. Any fields added later are still appended after it.
                        missingInfo = "\\n telephone Number/Mobile Number.";
                    }

                    registrationDetails = "|" + contact["RegNo"].ToString().Trim()
                        + "|" + contact["RegAuthority"].ToString().Trim()
                        + "|" + contact["RegPlace"].ToString().Trim()
                        + "|" + contact["RegistrationDate"].ToString().Trim();
                }

                // Each present document becomes "|number|place|date" through FormatRegistration.
                // An absent one becomes "|||", so both forms have three slots.
                passportDetails = dtPassport.Rows.Count > 0 ? passportDetails + FormatRegistration(dtPassport.Rows[0]) : "|||";
                drivingLicenseDetails = dtDrivingLicense.Rows.Count > 0 ? drivingLicenseDetails + FormatRegistration(dtDrivingLicense.Rows[0]) : "|||";
                voterIdDetails = dtVoterId.Rows.Count > 0 ? voterIdDetails + FormatRegistration(dtVoterId.Rows[0]) : "|||";
                rationCardDetails = dtRationCard.Rows.Count > 0 ? rationCardDetails + FormatRegistration(dtRationCard.Rows[0]) : "|||";

                // Bank and depository sections always add four '|' separators: the empty forms
                // "||||" match the filled forms in column count.
                if (dtBank.Rows.Count != 0)
                {
                    bankDetails = "|" + dtBank.Rows[0]["BankName"].ToString().Trim()
                        + "|" + dtBank.Rows[0]["BranchAdress"].ToString().Trim()
                        + "|" + dtBank.Rows[0]["AccountType"].ToString().Trim()
                        + "|" + dtBank.Rows[0]["AccountNumber"].ToString().Trim();
                }
                else
                {
                    bankDetails = "||||";
                }

                if (dtDepository.Rows.Count != 0)
                {
                    depositoryDetails = "|" + dtDepository.Rows[0]["DipositoryName"].ToString().Trim()
                        + "|" + dtDepository.Rows[0]["dipositoryID"].ToString().Trim()
                        + "|" + dtDepository.Rows[0]["BenOwnerAccNo"].ToString().Trim()
                        + "|";
                }
                else
                {
                    depositoryDetails = "||||";
                }

                // The contact-person section is "|name|" when present and "||" otherwise, so its
                // width stays the same.
                if (dtContactPerson.Rows.Count != 0)
                    contactPersonDetails = contactPersonDetails + "|" + dtContactPerson.Rows[0]["name"].ToString().Trim() + "|";
                else
                    contactPersonDetails = "||";

                if (dtContact.Rows.Count != 0)
                {
                    DataRow contact = dtContact.Rows[0];
                    string category = contact["Category"].ToString().Trim();
                    // Categories I, SP and NRI count as individuals. Only for these are first
                    // name, last name and date of birth required.
                    bool isIndividual = category == "I" || category == "SP" || category == "NRI";

                    // The PAN must be non-empty and at most 10 characters after trimming. The
                    // client code must be non-empty and at most 11.
                    if (Convert.ToString(contact["PanNo"]).Length == 0 || contact["PanNo"].ToString().Trim().Length > 10)
                        missingInfo += "\\n Pan No";
                    if (Convert.ToString(contact["ClientCode"]).Length == 0 || contact["ClientCode"].ToString().Trim().Length > 11)
                        missingInfo += "\\nClient Code";
                    // Client name is checked for every client.
                    if (category != "IND" || category != "SP" || category != "NRI")
                    {
                        if (Convert.ToString(contact["ClientName"]).Length == 0)
                            missingInfo += "\\nClient Name";
                    }
                    if (isIndividual && Convert.ToString(contact["FirstName"]).Length == 0)
                        missingInfo += "\\nFirst Name";
                    if (isIndividual && Convert.ToString(contact["LastName"]).Length == 0)
                        missingInfo += "\\nLast Name";
                    if (Convert.ToString(contact["Category"]).Length == 0)
                        missingInfo += "\\nCategory";
                    if (Convert.ToString(contact["Addres1"]).Length == 0)
                        missingInfo += "\\nAddress";
                    if (Convert.ToString(contact["City"]).Length == 0)
                        missingInfo += "\\nCity";
                    if (Convert.ToString(contact["State"]).Length == 0)
                        missingInfo += "\\nState";
                    if (Convert.ToString(contact["Country"]).Length == 0)
                        missingInfo += "\\nCountry ";
                    // Each missing field adds a "\\n"-prefixed label. Inside the alert script this
                    // becomes a JavaScript newline escape, so each label shows on its own line.
                    if (Convert.ToString(contact["Pin"]).Length == 0)
                        missingInfo += "\\nPin Code";
                    if (isIndividual && Convert.ToString(contact["DateOfBirth"]).Trim().Length == 0)
                        missingInfo += "\\nDate Of Birth";

                    if (dtMpCode.Rows.Count > 0)
                        mpCode = dtMpCode.Rows[0]["crg_Number"].ToString().Trim();
                    else
                        mpCode = "";

                    // A client with any missing field gets no line. Its name and the missing items
                    // go into errors instead.
                    if (missingInfo.Length == 0)
                    {
                        // The shared middle of every record is: code, type, category, address
                        // block, MP code, PAN, ROC registration, passport, driving licence, voter
                        // id, ration card, bank, depository, contact person, date of birth and
                        // agreement date. The PAN is read from dtPan's first row.
                        string commonPart = contact["ClientCode"].ToString().Trim()
                            + "|" + contact["ClientType"].ToString().Trim()
                            + "|" + category
                            + addressDetails.ToString().Trim()
                            + mpCode
                            + "|" + dtPan.Rows[0]["crg_Number"].ToString().Trim()
                            + registrationDetails.ToString().Trim()
                            + passportDetails.ToString().Trim()
                            + drivingLicenseDetails.ToString().Trim()
                            + voterIdDetails.ToString().Trim()
                            + rationCardDetails.ToString().Trim()
                            + bankDetails.ToString().Trim()
                            + depositoryDetails.ToString().Trim()
                            + contactPersonDetails.ToString().Trim()
                            + "|" + contact["DateOfBirth"].ToString().Trim()
                            + "|" + contact["ClientAgrementDate"].ToString().Trim();

                        // The head of each line is the type, the batch number and five fixed
                        // flags. The flag pattern depends on the segment, and the tail differs per
                        // segment too. The all-segment form ends with a fixed "|4|Y", while CM and
                        // FO add facility, scheme, CM code, CIN and corporate flag in slightly
                        // different orders.
                        if (rdbSegAll.Checked)
                        {
                            Client.Add(cmbType.SelectedItem.Value + "|" + txtBatch.Text.ToString().Trim() + "|Y|Y||N|N|"
                                + commonPart
                                + "|4|Y\n");
                        }
                        else if (Segment == "BSE-CM")
                        {
                            Client.Add(cmbType.SelectedItem.Value + "|" + txtBatch.Text.ToString().Trim() + "|Y|N||N|N|"
                                + commonPart
                                + "|" + facility.ToString().Trim()
                                + "|Y" + schemeCode.ToString().Trim()
                                + cmCode.ToString().Trim()
                                + "||" + cinNumber.ToString().Trim()
                                + "|" + corporateFlag.ToString().Trim()
                                + "\n");
                        }
                        else if (Segment == "BSE-FO")
                        {
                            Client.Add(cmbType.SelectedItem.Value + "|" + txtBatch.Text.ToString().Trim() + "|N|Y||N|N|"
                                + commonPart
                                + "|" + facility.ToString().Trim()
                                + "|Y||" + schemeCode.ToString().Trim()
                                + cmCode.ToString().Trim()
                                + cinNumber.ToString().Trim()
                                + "|" + corporateFlag.ToString().Trim()
                                + "\n");
                        }
                    }
                    else
                    {
                        // Client name and code are escaped with JavaScriptStringEncode because the
                        // message goes inside an alert('...') literal. missingInfo is reset so the
                        // next client starts clean.
                        errors = errors + "Could not generate " + HttpUtility.JavaScriptStringEncode(contact["ClientName"].ToString().Trim())
                            + "[" + HttpUtility.JavaScriptStringEncode(contact["ClientCode"].ToString().Trim())
                            + "] UCCFollowing information is required." + missingInfo.ToString() + "\\n";
                        missingInfo = "";
                    }
                }
            }

            // The file is produced only if at least one client passed. Errors for the other
            // clients are reported after it is written.
            if (Client.Count != 0)
            {
                DateTime fromDate = txtFromDate.Date;
                // Day and month are padded to two digits: day 7 of month 11 gives "07" and "11",
                // so the name holds yyyyMMdd.
                string day = fromDate.Day >= 10 ? fromDate.Day.ToString() : "0" + fromDate.Day.ToString();
                string month = fromDate.Month >= 10 ? fromDate.Month.ToString() : "0" + fromDate.Month.ToString();

                // The file is written only when a row with an exchange TM code exists for the
                // user's segment id.
                DataTable dtTmCode = oDBEngine.GetDataTable("tbl_master_companyexchange", "exch_TMCode", "exch_internalID='" + HttpContext.Current.Session["usersegid"].ToString() + "'");
                if (dtTmCode.Rows.Count != 0)
                {
                    // The type value and the batch text are part of the file name. The
                    // Path.GetFileName comparison rejects a batch that contains directory
                    // separators, which would otherwise move the file out of ExportFiles/UCI.
                    string fileBaseName = "UCI_" + fromDate.Year.ToString() + month + day + "_" + cmbType.SelectedItem.Value + txtBatch.Text.Trim();
                    filename = fileBaseName + ".txt";
                    if (Path.GetFileName(filename) != filename)
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript55", "<script>filteroff();</script>");
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript53", "<script>alert('Invalid Batch Number!..Please Try again');</script>");
                        return;
                    }
                    txtname.Text = filename;
                    // The relative path is stored in ViewState and the physical path is mapped
                    // from the page's parent folder. Both folder levels are created when missing.
                    savefilepath = "ExportFiles/UCI/" + txtname.Text;
                    path = Server.MapPath("../ExportFiles/UCI/") + filename;
                    if (!Directory.Exists(Server.MapPath("../ExportFiles")))
                    {
                        Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
                    }
                    if (!Directory.Exists(Server.MapPath("../ExportFiles/UCI")))
                    {
                        Directory.CreateDirectory(Server.MapPath("../ExportFiles/UCI"));
                    }
                    // Opened with append false, so a file with the same name is overwritten. Trim
                    // removes each record's trailing "\n", and writer.NewLine adds the line break
                    // instead, so no blank lines appear.
                    using (StreamWriter writer = new StreamWriter(path, false))
                    {
                        for (int line = 0; line <= Client.Count - 1; line++)
                        {
                            string record = Client[line].ToString();
                            writer.Write(record.ToString().Trim());
                            writer.Write(writer.NewLine);
                        }
                        // Logs the file under the user's segment with its name, relative path,
                        // user and the server date as a short date string. Download_Click matches
                        // that exact date string, so the lookup succeeds only on the same server
                        // date.
                        oDBEngine.InsurtFieldValue("Trans_ExportFiles",
                            "ExportFiles_Segment,ExportFiles_Type,ExportFiles_Name,ExportFiles_Path,ExportFiles_CreateUser,ExportFiles_CreateDateTime",
                            "'" + Convert.ToInt32(Session["usersegid"].ToString())
                            + "','UCI','" + txtname.Text.Replace("'", "''")
                            + "','" + savefilepath.Replace("'", "''")
                            + "','" + Session["userid"].ToString()
                            + "','" + oDBEngine.GetDate().ToShortDateString() + "'");
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript45", "<script>filteroff();</script>");
                    }
                    tdDownload.Visible = true;
                    // Clearing the session list means another Save needs a fresh client selection.
                    data = null;
                    // Partial success: the file exists and the download row is shown, but the
                    // clients that failed are still listed in an alert.
                    if (errors.ToString() != "")
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript11", "<script>alert('" + errors + "');</script>");
                        return;
                    }
                }
                else
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript55", "<script>filteroff();</script>");
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript52", "<script>alert('TM Code not found!...!..Please Try again');</script>");
                    return;
                }
            }
            else
            {
                // No client passed validation, so only the collected errors are shown and no file
                // is written.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript47", "<script>filteroff();</script>");
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript8", "<script>alert('" + errors + "');</script>");
                return;
            }
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript8", "<script>filteroff();</script>");
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jscript12", "<script>alert('Client not found!..Please Try again');</script>");
        }
    }

    /// <summary>
    /// Formats one identity-document row as "|number|place|date". Every argument to this method
    /// comes from a query that names those three columns.
    /// </summary>
    private string FormatRegistration(DataRow registration)
    {
        return "|" + registration["crg_Number"].ToString().Trim()
            + "|" + registration["crg_place"].ToString().Trim()
            + "|" + registration["crg_Date"].ToString().Trim();
    }

    /// <summary>
    /// Finds the log row written by the Save postback by matching segment, type UCI, file name,
    /// ViewState path, user and today's date. It then reads name and path back by that id. If no
    /// row matches, id stays null and the second query finds nothing, so no file path is set.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        DataTable dtFileId = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_ID",
            "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString())
            + "' and ExportFiles_Type='UCI'  and ExportFiles_Name='" + txtname.Text.ToString().Trim().Replace("'", "''")
            + "' and ExportFiles_Path='" + savefilepath.Replace("'", "''")
            + "' and ExportFiles_CreateUser='" + Session["userid"].ToString()
            + "' and ExportFiles_CreateDateTime='" + oDBEngine.GetDate().ToShortDateString() + "'");
        if (dtFileId.Rows.Count > 0)
        {
            id = dtFileId.Rows[0][0].ToString();
        }
        DataTable dtFile = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_Name,ExportFiles_Path",
            "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString())
            + "' and ExportFiles_Type='UCI' and ExportFiles_CreateUser='" + Session["userid"].ToString()
            + "' and ExportFiles_ID='" + id + "'");
        if (dtFile.Rows.Count > 0)
        {
            idfilename = dtFile.Rows[0][0].ToString();
            idfilepath = dtFile.Rows[0][1].ToString();
        }
        DownloadExportFile();
    }

    /// <summary>
    /// Maps the stored relative path against the page's parent folder. When a file is there, it
    /// sends the file as an octet-stream attachment with its length and ends the response.
    /// Otherwise nothing is sent and the page renders as usual.
    /// </summary>
    protected void DownloadExportFile()
    {
        string filePath = Server.MapPath("..\\" + idfilepath);
        FileInfo file = new FileInfo(filePath);
        if (file.Exists)
        {
            // FileInfo.Name has no directory part, so the first element of the split is the whole
            // file name.
            string[] nameParts = file.Name.Split('\\');
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + nameParts[0]);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            Response.End();
        }
    }
}
