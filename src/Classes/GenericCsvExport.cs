using System;
using System.Web;

/// <summary>
/// Sends a written file to the browser as an attachment.
/// </summary>
public class GenericCsvExport
{
    public void DownloadFile(string path, string name)
    {
        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "application/octet-stream";
        response.AddHeader("Content-Disposition", "attachment;filename=" + name);
        response.WriteFile(path);
        response.End();
    }
}
