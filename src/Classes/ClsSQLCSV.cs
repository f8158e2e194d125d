/*
 * Declares an empty class with no members, fields or behavior.
 */
namespace ExportCSV.Classes
{
    public class ClsSQLCSV
    {
    }
}
