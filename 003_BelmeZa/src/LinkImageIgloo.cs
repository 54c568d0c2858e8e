/// <summary>
/// An ImageIgloo inside a control (an icon of a button), set up like any ImageIgloo.
/// </summary>
public class LinkImageIgloo : ImageIgloo
{
}
