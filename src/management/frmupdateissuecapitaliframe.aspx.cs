/*
 * Takes one or two uploaded CSV or text files and merges their data lines into one file. It then
 * hands that file's path to the ImportIssuedCapitalDetails_CSV procedure. BtnSave_Click saves each
 * upload, reads a six-character day stamp from its name, checks that both stamps match and filters
 * lines. SaveFile writes the merged text and copies it to the SaveCSVsql folder, and
 * saveDataInTables builds the procedure parameters. saveDataInTables reads pathParts and the name
 * indexes set earlier in the same click, so it must run after the upload steps.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.IO;

public partial class management_frmupdateissuecapitaliframe : System.Web.UI.Page
{
    /// <summary>
    /// These hold the split client path of the last upload handled and the index of its final
    /// segment. BtnSave_Click and saveDataInTables share them.
    /// </summary>
    string[] pathParts = new string[4];
    int ixNameIndex;
    int ffIxNameIndex;
    private DBEngine oDBEngine = new DBEngine(string.Empty);
    /// <summary>
    /// Parallel arrays of procedure parameter names, type codes and values, filled slot by slot in
    /// saveDataInTables.
    /// </summary>
    public string[] InputName = new string[5];
    public string[] InputType = new string[5];
    public string[] InputValue = new string[5];
    string TmpDate = string.Empty;
    string FileName = string.Empty;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);
        }
    } 
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {

        lblMsgError.Text = "";
        FileInfo fileInfo1 = null;
        FileInfo fileInfo2 = null;
        string ddmm1 = "";
        string ddmm2 = "";
        StringBuilder sb2 = new StringBuilder();
        try
        {
            if (IXUpload.PostedFile.FileName.ToString() != "")
            {
                string strFile = Path.GetFullPath(IXUpload.PostedFile.FileName);
                string strFilename = System.IO.Path.GetFileName(IXUpload.PostedFile.FileName);
                // The client path is lowercased and split on backslashes, and the last segment is
                // the file name. Characters 2 to 7 of that name are the day stamp, so
                // "ix123456.csv" gives "123456". A shorter name throws, and the catch shows the
                // message.
                pathParts = IXUpload.PostedFile.FileName.ToString().ToLower().Split(new[] { "\\" }, System.StringSplitOptions.None);
                ixNameIndex = pathParts.Length - 1;
                ddmm1 = pathParts[ixNameIndex].ToString().Substring(2, 6);
                string path = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + strFilename);
                // Only the extension is checked, using the target path, before anything is written
                // to disk.
                if (!IsValidFile(new FileInfo(path)))
                {
                    return;
                }
                IXUpload.PostedFile.SaveAs(path);
                fileInfo1 = new FileInfo(path);
            }

            if (ffIXUpload.PostedFile.FileName.ToString() != "")
            {
                string strFile = Path.GetFullPath(ffIXUpload.PostedFile.FileName);
                string strFilename = System.IO.Path.GetFileName(ffIXUpload.PostedFile.FileName);
                pathParts = ffIXUpload.PostedFile.FileName.ToString().ToLower().Split(new[] { "\\" }, System.StringSplitOptions.None);
                ffIxNameIndex = pathParts.Length - 1;
                // For this upload the stamp starts at character 4, so "ffix123456.csv" gives
                // "123456".
                ddmm2 = pathParts[ffIxNameIndex].ToString().Substring(4,6);
                string path = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + strFilename);
                if (!IsValidFile(new FileInfo(path)))
                {
                    return;
                }
                ffIXUpload.PostedFile.SaveAs(path);
                fileInfo2 = new FileInfo(path);
            }

            if (ddmm1 != "" && ddmm2 != "")
            {
                // With both files, the stamps must match. The first file's lines are appended
                // before the second's.
                if (ddmm1 != ddmm2)
                {
                    lblMsgError.Text = "Please upload the both files of same day.";
                    return;
                }

                using (StreamReader sr1 = new StreamReader(fileInfo1.ToString()))
                {
                    while (!sr1.EndOfStream)
                    {
                        string line = sr1.ReadLine();
                        // Lines that begin with a comma or a space are dropped.
                        if (!line.StartsWith(",") && !line.StartsWith(" "))
                        {
                            sb2.AppendLine(line);
                        }
                    }
                }

                using (StreamReader sr1 = new StreamReader(fileInfo2.ToString()))
                {
                    while (!sr1.EndOfStream)
                    {
                        string line = sr1.ReadLine();
                        if (!line.StartsWith(",") && !line.StartsWith(" "))
                        {
                            sb2.AppendLine(line);
                        }
                    }
                }
            }
            else if (ddmm1 != "")
            {
                // With only one file, its extension is checked again before it is read.
                if (IsValidFile(fileInfo1))
                {
                    using (StreamReader sr1 = new StreamReader(fileInfo1.ToString()))
                    {
                        while (!sr1.EndOfStream)
                        {
                            string line = sr1.ReadLine();
                            if (!line.StartsWith(",") && !line.StartsWith(" "))
                            {
                                sb2.AppendLine(line);
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else if (ddmm2 != "")
            {
                if (IsValidFile(fileInfo2))
                {
                    using (StreamReader sr1 = new StreamReader(fileInfo2.ToString()))
                    {
                        while (!sr1.EndOfStream)
                        {
                            string line = sr1.ReadLine();
                            if (!line.StartsWith(",") && !line.StartsWith(" "))
                            {
                                sb2.AppendLine(line);
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                lblMsgError.Text = "Please upload a file.";
                return;
            }

            // Removes every occurrence of this run of empty comma-separated fields from the merged
            // text.
            sb2 = sb2.Replace(" , , , , , , , ", "");
            // The temp name carries the session ID so parallel sessions write to separate files.
            // Both uploads are saved there first, and SaveFile then overwrites the file with the
            // merged text.
            string newPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + "tempIssuedCapital" + Session.SessionID + ".csv");
            IXUpload.PostedFile.SaveAs(newPath);
            ffIXUpload.PostedFile.SaveAs(newPath);
            String filepathFromSPROC = SaveFile(newPath, sb2);
            saveDataInTables(filepathFromSPROC, newPath);
            // The temp file and its copy are both deleted once the procedure has run. An exception
            // before this point leaves them on disk.
            if (File.Exists(newPath))
            {
                File.Delete(newPath);
            }
            if (File.Exists(filepathFromSPROC))
            {
                File.Delete(filepathFromSPROC);
            }
            lblMsgError.Text = "Save all data successfully.";
        }
        catch (Exception ex)
        {
            // Any failure, including a short file name or a missing config key, ends up here as an
            // encoded message.
            lblMsgError.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }

    /// <summary>
    /// Returns false and sets lblMsgError unless the name ends in csv or txt in any case, so
    /// "A.CSV" and "a.txt" pass. A name shorter than three characters throws.
    /// </summary>
    bool IsValidFile(FileInfo FICSV)
    {
        if (FICSV.FullName.Length <= 0)
        {
            lblMsgError.Text = "No File Selected!";
            return false;
        }
        else if (FICSV.Name.Substring(FICSV.Name.Length - 3, 3).ToLower() != "csv" && FICSV.Name.Substring(FICSV.Name.Length - 3, 3).ToLower() != "txt")
        {
            lblMsgError.Text = "InValid File Selection!";
            return false;
        }
        else
        {
            return true;
        }
    }

    public void ClearArray()
    {
        // Called before the parameter arrays are refilled for a procedure call.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }

    private string SaveFile(string filePath, StringBuilder stringBuidler)
    {
        StreamWriter writeText = new StreamWriter(filePath);
        // Doubled line breaks are collapsed into single ones before writing. The file is then
        // copied to the SaveCSVsql folder under the same name, overwriting any earlier copy, and
        // that copy's path is returned.
        writeText.Write(stringBuidler.ToString().Replace("\r\n\r\n", "\r\n"));
        writeText.Close();

        string appPath = ConfigurationManager.AppSettings["SaveCSVsql"];
        string newPath = Path.Combine(appPath, Path.GetFileName(filePath));
        System.IO.File.Copy(filePath, newPath, true);
        return newPath;
    }

    private void saveDataInTables(string serverpath, string localpath)
    {
        string Date;
        string dd;
        string mm;
        string yy;
        
        // The stamp comes from the second upload when one was posted, otherwise from the first.
        // pathParts holds the last name split, which is the second file's whenever it was posted.
        if (ffIXUpload.PostedFile.FileName.ToString() != "")
        {
            string ddmmyy = pathParts[ffIxNameIndex].ToString().Substring(4, 6);
            // Each Substring takes two characters of the six-character stamp. For example,
            // "123456" gives dd "12", mm "34", yy "56" and Date "34-12-56", with the month first.
            dd = ddmmyy.Substring(0, ddmmyy.Length - 4);
            mm = ddmmyy.Substring(2, ddmmyy.Length - 4);
            yy = ddmmyy.Substring(4, ddmmyy.Length - 4);
            Date = mm + "-" + dd + "-" + yy;

        }
        else
        {
            string ddmmyy = pathParts[ixNameIndex].ToString().Substring(2, 6);
            dd = ddmmyy.Substring(0, ddmmyy.Length - 4);
            mm = ddmmyy.Substring(2, ddmmyy.Length - 4);
            yy = ddmmyy.Substring(4, ddmmyy.Length - 4);
            Date = mm + "-" + dd + "-" + yy;
        }

        ClearArray();
        InputName[0] = "FilePath";
        InputType[0] = "V";
        InputValue[0] = serverpath.ToString().Trim();


        InputName[1] = "filedate";
        InputType[1] = "D";
        InputValue[1] = Date.Trim();

        InputName[2] = "userId";
        InputType[2] = "V";
        InputValue[2] = Session["userId"].ToString();
        InputName[3] = "dd";
        InputType[3] = "I";
        // dd is sent as "0".
        InputValue[3] = "0";

        // The four filled slots go to the procedure as name, type code and value triples.
        SQLProcedures.SelectProcedureArr("ImportIssuedCapitalDetails_CSV", InputName, InputType, InputValue);
    }
}
