/// <summary>
/// Marks a design table that is filled from a spreadsheet export (CreateFromParsedCSVData, called
/// by the import tool with one dictionary per CSV row).
/// </summary>
public interface ICsvImporter
{
}
