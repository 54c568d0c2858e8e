/// <summary>
/// Receives the text of a cutscene's dialog triggers.
/// </summary>
public interface DialogInterface
{
    void DisplayDialog(string aText);
}
