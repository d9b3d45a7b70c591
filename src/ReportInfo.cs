/*
 * Holds one report's data as public mutable fields with no behavior: counters start at 0, text
 * fields start empty, Items starts as an empty list of ReportItem, and four timestamps take the
 * UTC time at construction.
 */
using System;
using System.Collections.Generic;

public sealed class ReportInfo
{
    public int Number;
    public int Revision;
    public int Attempts;
    public string Title = string.Empty;
    public string Subject = string.Empty;
    public string Summary = string.Empty;
    public string Author = string.Empty;
    public string Owner = string.Empty;
    public string Location = string.Empty;
    public string Category = string.Empty;
    public string Description = string.Empty;
    /// <summary>
    /// Each of these four initializers reads the clock separately, so their values can differ
    /// slightly within one instance.
    /// </summary>
    public DateTime CreatedUtc = DateTime.Now.ToUniversalTime();
    public DateTime ModifiedUtc = DateTime.Now.ToUniversalTime();
    public DateTime ExpiresUtc = DateTime.Now.ToUniversalTime();
    public DateTime ArchivedUtc = DateTime.Now.ToUniversalTime();
    /// <summary>
    /// DeletedUtc alone starts at DateTime.MinValue instead of the construction time.
    /// </summary>
    public DateTime DeletedUtc = DateTime.MinValue;
    public string Code = string.Empty;
    public string Label = string.Empty;
    public string Notes = string.Empty;
    public string Reference = string.Empty;
    public string Source = string.Empty;
    public string Destination = string.Empty;
    public List<ReportItem> Items = new List<ReportItem>();
    public string Region = string.Empty;
    public string Contact = string.Empty;
    public string Email = string.Empty;
    public string Phone = string.Empty;
    public string Street = string.Empty;
    public string City = string.Empty;
    public string Country = string.Empty;

    public ReportInfo()
    {
    }
}
