/// <summary>
/// One named restriction of a licence: Required marks it as needed, and Value is the text it must
/// have.
/// </summary>
public sealed class ReportItem
{
    public string Name = string.Empty;
    public string Value = string.Empty;
    public bool Required;

    public ReportItem()
    {
    }

    public ReportItem(string name, string value, bool required)
    {
        this.Name = name;
        this.Value = value;
        this.Required = required;
    }
}
