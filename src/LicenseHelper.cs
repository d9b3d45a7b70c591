/*
 * Builds, serializes, parses and checks license records held in ReportInfo objects. FillSystemInfo
 * takes a snapshot of the running machine, including domain, culture, hardware id, OS version,
 * machine name, UTC offset and a network address. CreateLicense serializes that snapshot as a
 * request. ValidateLicense later takes a fresh snapshot and compares it with a parsed license,
 * first on its date window and then field by field under the license's restriction list. The full
 * flag decides which fields take part in both SerializeLicenseFormatted and ParseLicense, so the
 * two must change together. VerifyKey is independent of the records: it recomputes a key's
 * trailing groups from ComputeKeyHash.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;

public sealed class LicenseHelper
{
  /// <summary>
  /// Instance state reached only through the two accessors below; the static methods in this class
  /// neither read nor write it.
  /// </summary>
  protected string licenseKey = string.Empty;

  public string GetLicenseKey()
  {
    return licenseKey;
  }

  public void SetLicenseKey(string key)
  {
    licenseKey = key;
  }

  /// <summary>
  /// Text fields are lower-cased so that two snapshots of the same machine compare equal with plain
  /// == in MatchesRestrictions. Number is fixed at 1, and the method returns true on every path
  /// shown.
  /// </summary>
  public static bool FillSystemInfo(ReportInfo info, string reference)
  {
	    CultureInfo culture = CultureInfo.CurrentCulture;
	    info.Reference = reference;
	    info.Location = Environment.UserDomainName.ToLower();
	    info.Phone = culture.DisplayName.ToLower();
	    info.Street = culture.Name.ToLower();
	    info.Category = ResourceStrings.GetString(-194188797);
	    info.Number = 1;
	    info.Summary = MachineProfile.GetHardwareId().ToLower();
	    info.Author = Environment.OSVersion.Version.ToString();
	    info.Subject = Environment.MachineName.ToLower();
	    DateTime now = DateTime.Now;
	    // The offset is UTC minus local time, truncated to whole hours. For example, at 14:00
	    // local in a UTC+2 zone, UTC is 12:00 and Revision becomes -2. A UTC+5:30 zone gives -5.5,
	    // which truncates to -5.
	    int offsetHours = (int)now.ToUniversalTime().Subtract(now).TotalHours;
	    info.Revision = offsetHours;
	    // The first loop keeps the first non-empty address of an adapter that is up. Because it
	    // tests address == string.Empty, an up adapter with an empty address is passed over for
	    // the next one. Only if none qualifies does the second loop take the first non-empty
	    // address from any adapter. With no adapters, Description stays empty.
	    NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
	    string address = string.Empty;
	    if (interfaces != null)
	    {
		      foreach (NetworkInterface adapter in interfaces)
		      {
			        if (adapter.OperationalStatus == OperationalStatus.Up && address == string.Empty)
			        {
				          address = adapter.GetPhysicalAddress().ToString();
			        }
		      }
		      if (address == string.Empty)
		      {
			        foreach (NetworkInterface fallback in interfaces)
			        {
				          if (address == string.Empty)
				          {
					            address = fallback.GetPhysicalAddress().ToString();
				          }
			        }
		      }
	    }
	    info.Description = address;
	    return true;
  }

  /// <summary>
  /// Produces the non-full JSON form, which leaves out Notes, Number, the restriction list and all
  /// dates except CreatedUtc. The key goes into Reference, and code and label are set after the
  /// snapshot so the snapshot cannot overwrite them.
  /// </summary>
  public static string CreateLicense(string code, string label, string key)
  {

    string result = string.Empty;
    ReportInfo info = new ReportInfo();
    bool filled = LicenseHelper.FillSystemInfo(info, key);
    info.Code = code;
    info.Label = label;
    if (!filled)
    {
      return result;
    }
    result = LicenseHelper.SerializeLicense(info);
    return result;
  }

  /// <summary>
  /// DeletedUtc must fall between 2015 and next year in UTC, inclusive. A date that ParseDate could
  /// not read is DateTime.MinValue, year 1, so it fails this check.
  /// </summary>
  public static bool IsYearValid(ReportInfo info, ConditionalMessageHandler callback)
  {
    if (info.DeletedUtc.Year < 2015 || info.DeletedUtc.Year > DateTime.Now.ToUniversalTime().Year + 1)
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Uses a half-open window: now must be at or after ModifiedUtc and strictly before ArchivedUtc.
  /// If ArchivedUtc was missing and parsed as MinValue, no time passes the check.
  /// </summary>
  public static bool IsWithinValidity(ReportInfo info, ConditionalMessageHandler callback)
  {
    DateTime now = DateTime.Now.ToUniversalTime();
    if (now.CompareTo(info.ModifiedUtc) >= 0 && now.CompareTo(info.ArchivedUtc) < 0)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Requires both the validity window and now &lt; ExpiresUtc. A license can therefore still be
  /// inside its window while no longer active, which is the case ImportLicense reports separately.
  /// </summary>
  public static bool IsActive(ReportInfo info, ConditionalMessageHandler callback)
  {
    if (!LicenseHelper.IsWithinValidity(info, callback))
    {
      return false;
    }
    DateTime now = DateTime.Now.ToUniversalTime();
    if (now.CompareTo(info.ExpiresUtc) < 0)
    {
      return true;
    }
    return false;
  }

  public static DateTime GetEndDate(ReportInfo info)
  {
    return info.ArchivedUtc;
  }

  public static DateTime GetWarnDate(ReportInfo info)
  {
    return info.ExpiresUtc;
  }

  public static string GetLicensee(ReportInfo info)
  {
    return info.Code;
  }

  public static string GetProduct(ReportInfo info)
  {
    return info.Notes;
  }

  /// <summary>
  /// Returns true when the two hour offsets are consistent, and MatchesRestrictions uses it as the
  /// match result. If the expected offset is 10 or more in either direction, the local offset only
  /// has to be outside -9..9; for example, expected 12 and local -10 gives true. Otherwise the two
  /// must differ by at most 2: expected 3 with local 1 is true, but expected 3 with local 0 is
  /// false.
  /// </summary>
  public static bool IsClockDrift(int localOffset, int expectedOffset)
  {
    bool result = true;
    if (expectedOffset <= -10 || expectedOffset >= 10)
    {
      result = false;
      if (localOffset < -9 || localOffset > 9)
      {
        result = true;
      }
    }
    else if (expectedOffset - localOffset > 2 || expectedOffset - localOffset < -2)
    {
      result = false;
    }
    return result;
  }

  /// <summary>
  /// Checks each restriction against one field pair of the license and current snapshots. It counts
  /// mismatches and separately notes any failed restriction marked Required. The result is false if
  /// mismatches exceed tolerance or if any required restriction failed. A restriction whose name is
  /// not in the map, or whose licensed field is empty, counts as matched.
  /// </summary>
  private static bool MatchesRestrictions(List<ReportItem> restrictions, ReportInfo license, ReportInfo current, int tolerance)
  {
	    bool allRequiredMatched = true;
	    bool matched = true;
	    int mismatches = 0;
	    string expected;
	    string actual;
	    int offset;
	    foreach (ReportItem restriction in restrictions)
	    {
		      matched = true;
		      expected = string.Empty;
		      actual = string.Empty;
          string key;
          // The name is lower-cased and trimmed before lookup, so map keys must be in that form. A
          // null Name throws here.
          if ((key = restriction.Name.ToLower().Trim())!=null)
          {
              // Built on first use and cached in LookupTables for every later call. Codes 0 to 9
              // select a string field to compare, and code 10 selects the clock-offset check.
              if (LookupTables.NameToCodeMap == null)
              {
                  Dictionary<string, int> map = new Dictionary<string, int>(11)
				      {
					      {
						      ResourceStrings.GetString(-194188739), 
						      0
					      },
					      {
						      ResourceStrings.GetString(-194188759), 
						      1
					      },
					      {
						      ResourceStrings.GetString(-194188585), 
						      2
					      },
					      {
						      ResourceStrings.GetString(-194188607), 
						      3
					      },
					      {
						      ResourceStrings.GetString(-194188557), 
						      4
					      },
					      {
						      ResourceStrings.GetString(-194188550), 
						      5
					      },
					      {
						      ResourceStrings.GetString(-194188570), 
						      6
					      },
					      {
						      ResourceStrings.GetString(-194188656), 
						      7
					      },
					      {
						      ResourceStrings.GetString(-194188669), 
						      8
					      },
					      {
						      ResourceStrings.GetString(-194188660), 
						      9
					      },
					      {
						      ResourceStrings.GetString(-194188611), 
						      10
					      }
				      };
                  LookupTables.NameToCodeMap = map;
              }
              int code;
              if (LookupTables.NameToCodeMap.TryGetValue(key, out code))
              {
                  switch (code)
                  {
                      case 0:
                          actual = current.Category;
                          expected = license.Category;
                          break;
                      case 1:
                          actual = current.Description;
                          expected = license.Description;
                          break;
                      case 2:
                          actual = current.Code;
                          expected = license.Code;
                          break;
                      case 3:
                          actual = current.Label;
                          expected = license.Label;
                          break;
                      case 4:
                          actual = current.Summary;
                          expected = license.Summary;
                          break;
                      case 5:
                          actual = current.Author;
                          expected = license.Author;
                          break;
                      case 6:
                          actual = current.Location;
                          expected = license.Location;
                          break;
                      case 7:
                          actual = current.Subject;
                          expected = license.Subject;
                          break;
                      case 8:
                          actual = current.Phone;
                          expected = license.Phone;
                          break;
                      case 9:
                          actual = current.Street;
                          expected = license.Street;
                          break;
                      case 10:
                          // A required restriction with a value supplies the expected offset
                          // itself. An unparseable value leaves offset at 0. Otherwise the offset
                          // recorded in the license is used. Because expected stays empty on this
                          // path, the string comparison below is skipped and this result stands.
                          if (restriction.Required && !string.IsNullOrEmpty(restriction.Value))
                          {
                              int.TryParse(restriction.Value, out offset);
                              matched = LicenseHelper.IsClockDrift(current.Revision, offset);
                          }
                          else
                          {
                              matched = LicenseHelper.IsClockDrift(current.Revision, license.Revision);
                          }
                          break;
                  }
              }
          }
		      // Only string fields whose licensed value is non-empty are compared. An empty
		      // licensed field leaves matched at true.
		      if (!string.IsNullOrEmpty(expected))
		      {
			        // A required restriction with an explicit value compares the current field
			        // with that value instead of the license. The name whose resource id maps to
			        // code 8 (Phone) also accepts a case-insensitive substring match; here the
			        // name is lower-cased but not trimmed.
			        if (restriction.Required && !string.IsNullOrEmpty(restriction.Value))
			        {
				          matched = (actual == restriction.Value);
				          if (restriction.Name.ToLower() == ResourceStrings.GetString(-194188669) && actual.ToLower().IndexOf(restriction.Value.ToLower()) >= 0)
				          {
					            matched = true;
				          }
			        }
			        else
			        {
				          // Without an explicit value, the current field must equal the licensed
				          // one exactly.
				          matched = (actual == expected);
			        }
		      }
		      if (!matched)
		      {
			        mismatches++;
			        if (restriction.Required)
			        {
				          allRequiredMatched = false;
			        }
		      }
	    }
	    // tolerance comes from license.Attempts. For example, with tolerance 2, two optional
	    // mismatches pass but three fail, and a single required mismatch fails whatever the count.
	    if (mismatches > tolerance)
	    {
		      return false;
	    }
	    return allRequiredMatched;
  }

  /// <summary>
  /// Validates with an empty label, so a restriction on the Label field only passes if the license
  /// label is also empty or the restriction gives its own value.
  /// </summary>
  public static bool ValidateWithCallback(ReportInfo license, string code, ConditionalMessageHandler callback)
  {
    return LicenseHelper.ValidateLicense(license, code, string.Empty, callback);
  }

  /// <summary>
  /// The checks run in order: validity window, then DeletedUtc year, then restrictions. Each
  /// failure is reported through the callback with the error flag set before returning false. With
  /// an empty Items list, the result depends on the two date checks alone. Code and label are set
  /// after FillSystemInfo so they stand for the caller's values in the comparison.
  /// </summary>
  public static bool ValidateLicense(ReportInfo license, string code, string label, ConditionalMessageHandler callback)
  {
    bool valid = true;
    ReportInfo current = new ReportInfo();
    LicenseHelper.FillSystemInfo(current, string.Empty);
    current.Code = code;
    current.Label = label;
    if (!LicenseHelper.IsWithinValidity(license, callback))
    {
      if (callback != null)
      {
        callback(true, ResourceStrings.GetString(-194188636));
      }
      return false;
    }
    if (!LicenseHelper.IsYearValid(license, callback))
    {
      if (callback != null)
      {
        callback(true, ResourceStrings.GetString(-194188944));
      }
      return false;
    }
    if (license.Items.Count > 0)
    {
      valid = LicenseHelper.MatchesRestrictions(license.Items, license, current, license.Attempts);
    }
    return valid;
  }

  /// <summary>
  /// Returns DateTime.MinValue for null or empty text, text shorter than 10 characters, or anything
  /// DateTime.TryParse rejects under the current culture. Callers treat MinValue as "no date".
  /// </summary>
  public static DateTime ParseDate(string text)
  {
    DateTime result = DateTime.MinValue;
    if (string.IsNullOrEmpty(text))
    {
      return result;
    }
    if (text.Length < 10)
    {
      return result;
    }
    DateTime.TryParse(text, out result);
    return result;
  }

  /// <summary>
  /// A null key throws. Characters 0-3, 5-8, 10-13 and 15 form a 13-character prefix, skipping
  /// positions 4, 9 and 14. The base32 text of the prefix's hash is appended. The result is then
  /// cut into groups at offsets 0, 4, 8, 12 and 16 and joined with a separator resource. The key is
  /// accepted only if it equals this string exactly, so letter case and any extra trailing
  /// characters matter.
  /// </summary>
  public static bool VerifyKey(string key)
  {
	    string normalized = key;
	    if (normalized.Length < 24)
	    {
		      return false;
	    }
	    normalized = normalized.Substring(0, 4) + normalized.Substring(5, 4) + normalized.Substring(10, 4) + normalized.Substring(15, 1);
	    if (normalized.Length > 13)
	    {
		      normalized = normalized.Substring(0, 13);
	    }
	    normalized += TextEncoder.EncodeBase32(BitConverter.GetBytes(LicenseHelper.ComputeKeyHash(normalized)));
	    string[] parts = new string[9];
	    parts[0] = normalized.Substring(0, 4);
	    parts[1] = ResourceStrings.GetString(-194190894);
	    parts[2] = normalized.Substring(4, 4);
	    parts[3] = ResourceStrings.GetString(-194190894);
	    parts[4] = normalized.Substring(8, 4);
	    parts[5] = ResourceStrings.GetString(-194190894);
	    parts[6] = normalized.Substring(12, 4);
	    parts[7] = ResourceStrings.GetString(-194190894);
	    parts[8] = normalized.Substring(16, 4);
	    normalized = string.Concat(parts);
	    if (key != normalized)
	    {
		      return false;
	    }
	    return true;
  }

  /// <summary>
  /// Walks the text, giving '0'-'9' the weights 3-12 and 'A'-'Z' the weights 13-38. Any other
  /// character, lower-case letters included, weighs 3, the same as '0'. Each step shifts the hash
  /// left one bit and ORs in the weight, so weights overlap rather than add. For example, hash 1
  /// followed by 'A' gives (1 &lt;&lt; 1) | 13 = 15.
  /// </summary>
  public static int ComputeKeyHash(string text)
  {
	    uint hash = 20446465u;
	    uint weight = 0u;
	    string input = text;
	    for (int i = 0; i < input.Length; i++)
	    {
		      char symbol = input[i];
		      weight = 3u;
		      char current = symbol;
		      switch (current)
		      {
		      case '0':
			        weight = 3u;
			        break;
		      case '1':
			        weight = 4u;
			        break;
		      case '2':
			        weight = 5u;
			        break;
		      case '3':
			        weight = 6u;
			        break;
		      case '4':
			        weight = 7u;
			        break;
		      case '5':
			        weight = 8u;
			        break;
		      case '6':
			        weight = 9u;
			        break;
		      case '7':
			        weight = 10u;
			        break;
		      case '8':
			        weight = 11u;
			        break;
		      case '9':
			        weight = 12u;
			        break;
		      case 'A':
			        weight = 13u;
			        break;
		      case 'B':
			        weight = 14u;
			        break;
		      case 'C':
			        weight = 15u;
			        break;
		      case 'D':
			        weight = 16u;
			        break;
		      case 'E':
			        weight = 17u;
			        break;
		      case 'F':
			        weight = 18u;
			        break;
		      case 'G':
			        weight = 19u;
			        break;
		      case 'H':
			        weight = 20u;
			        break;
		      case 'I':
			        weight = 21u;
			        break;
		      case 'J':
			        weight = 22u;
			        break;
		      case 'K':
			        weight = 23u;
			        break;
		      case 'L':
			        weight = 24u;
			        break;
		      case 'M':
			        weight = 25u;
			        break;
		      case 'N':
			        weight = 26u;
			        break;
		      case 'O':
			        weight = 27u;
			        break;
		      case 'P':
			        weight = 28u;
			        break;
		      case 'Q':
			        weight = 29u;
			        break;
		      case 'R':
			        weight = 30u;
			        break;
		      case 'S':
			        weight = 31u;
			        break;
		      case 'T':
			        weight = 32u;
			        break;
		      case 'U':
			        weight = 33u;
			        break;
		      case 'V':
			        weight = 34u;
			        break;
		      case 'W':
			        weight = 35u;
			        break;
		      case 'X':
			        weight = 36u;
			        break;
		      case 'Y':
			        weight = 37u;
			        break;
		      case 'Z':
			        weight = 38u;
			        break;
		      }
		      // Both branches shift left and OR in the weight, and bits pushed past bit 31 are
		      // lost in the 32-bit value.
		      if ((hash & 0x8000000u) == 134217728u)
		      {
			        hash &= 0x7FFFFFFFu;
			        hash <<= 1;
			        hash |= weight;
		      }
		      else
		      {
			        hash <<= 1;
			        hash |= weight;
		      }
	    }
	    // Values above int.MaxValue are reduced by int.MaxValue before conversion; for example,
	    // 2147483648 becomes 1.
	    if (hash > 2147483647u)
	    {
		      hash -= 2147483647u;
	    }
	    return Convert.ToInt32(hash);
  }

  /// <summary>
  /// Full read: includes Number, Notes, dates, restrictions and Attempts, which ValidateLicense
  /// needs.
  /// </summary>
  public static ReportInfo ReadLicense(string json)
  {
    return LicenseHelper.ParseLicense(json, true);
  }

  /// <summary>
  /// Lenient read: leaves out the fields that only the full form carries, so their dates stay at
  /// MinValue and Items stays as ReportInfo creates it.
  /// </summary>
  public static ReportInfo ReadLicenseLenient(string json)
  {
    return LicenseHelper.ParseLicense(json, false);
  }

  /// <summary>
  /// Uses an exact, case-sensitive name match and returns the first hit, or null if none matches.
  /// This differs from MatchesRestrictions, which lower-cases names.
  /// </summary>
  public static ReportItem FindRestriction(List<ReportItem> restrictions, string name)
  {
	    foreach (ReportItem item in restrictions)
	    {
		      if (item.Name == name)
		      {
			        return item;
		      }
	    }
	    return null;
  }

  public static bool HasRestriction(List<ReportItem> restrictions, string name)
  {
    if (LicenseHelper.FindRestriction(restrictions, name) != null)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Updates only the first item with this name. An existing item keeps the value only when
  /// required is true and is otherwise cleared, while a newly added item keeps the given value in
  /// either case.
  /// </summary>
  public static void SetRestriction(List<ReportItem> restrictions, string name, bool required, string value)
  {
    bool found = false;
    foreach (ReportItem item in restrictions)
    {
      if ((item.Name == name) && !found)
      {
        found = true;
        item.Required = required;
        item.Value = string.Empty;
        if (required)
        {
          item.Value = value;
        }
      }
    }
    if (!found)
    {
      restrictions.Add(new ReportItem(name, value, required));
    }
  }

  /// <summary>
  /// Writes nothing for an empty list. Otherwise it appends an optional separator, the list header
  /// built from resource fragments around name, then one object per item. Items are separated by a
  /// resource fragment plus the indent text.
  /// </summary>
  public static void AppendRestrictions(bool addSeparator, ref string json, string name, List<ReportItem> restrictions, string indent)
  {
    if (restrictions.Count > 0)
    {
      if (addSeparator)
      {
        json = json + ResourceStrings.GetString(-194188948);
      }
      json = json + JsonPathParser.MapKeyword(indent);
      string[] parts = new string[5];
      parts[0] = json;
      parts[1] = ResourceStrings.GetString(-194189029);
      parts[2] = name;
      parts[3] = ResourceStrings.GetString(-194189054);
      parts[4] = JsonPathParser.MapKeyword(indent);
      json = string.Concat(parts);
      bool needsComma = false;
      foreach (ReportItem item in restrictions)
      {
        if (needsComma)
        {
          json = json + ResourceStrings.GetString(-194191036) + JsonPathParser.MapKeyword(indent);
        }
        json = json + ResourceStrings.GetString(-194189043);
        JsonPathParser.AppendField(false, ref json, ResourceStrings.GetString(-194189000), item.Name, string.Empty);
        // Required is written as lower-case "true" or "false", which ParseRestrictions reads back
        // by comparing against resource strings.
        JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189017), item.Required.ToString().ToLower(), string.Empty);
        JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194190538), item.Value, string.Empty);
        json = json + ResourceStrings.GetString(-194189009);
        needsComma = true;
      }
      json = json + JsonPathParser.MapKeyword(indent);
      json = json + ResourceStrings.GetString(-194188842);
    }
  }

  /// <summary>
  /// Reads items at index 0, 1, 2 and so on until the node at an index comes back empty. The
  /// continue in that case goes straight to the loop test, which then ends the loop, so reading
  /// stops at the first gap. Items are appended to the caller's list, which is not cleared first.
  /// </summary>
  public static void ParseRestrictions(JsonPathParser parser, string path, ref List<ReportItem> restrictions)
  {
    if (parser.Exists(path))
    {
      int index = 0;
      string node = ResourceStrings.GetString(-194188863);
      string itemPath = string.Empty;
      while (node.Length > 0)
      {
        itemPath = path + ResourceStrings.GetString(-194188851) + $"{index}" + ResourceStrings.GetString(-194188811);
        node = parser.SelectFirst(itemPath);
        if (node.Length <= 0)
        {
          index++;
          continue;
        }
        string basePath = itemPath;
        itemPath = basePath + ResourceStrings.GetString(-194189973);
        ReportItem item = new ReportItem();
        if (parser.Exists(itemPath + ResourceStrings.GetString(-194189000)))
        {
          item.Name = parser.SelectFirst(itemPath + ResourceStrings.GetString(-194189000));
        }
        if (parser.Exists(itemPath + ResourceStrings.GetString(-194189017)))
        {
          string requiredText = parser.SelectFirst(itemPath + ResourceStrings.GetString(-194189017));
          if (!string.IsNullOrEmpty(requiredText))
          {
            requiredText = requiredText.Trim().ToLower();
            // Starts from false once any text is present; only the three accepted resource
            // spellings set it to true.
            item.Required = false;
            if (requiredText == ResourceStrings.GetString(-194188803) || requiredText == ResourceStrings.GetString(-194188827) || requiredText == ResourceStrings.GetString(-194191075))
            {
              item.Required = true;
            }
          }
        }
        if (parser.Exists(itemPath + ResourceStrings.GetString(-194190538)))
        {
          item.Value = parser.SelectFirst(itemPath + ResourceStrings.GetString(-194190538));
        }
        restrictions.Add(item);
        index++;
      }
    }
  }

  /// <summary>
  /// Returns null if the text does not parse. Missing keys give empty strings, 0 for integers and
  /// MinValue for dates through the OrDefault helpers and ParseDate. The fields read under full
  /// must stay in step with those SerializeLicenseFormatted writes under full.
  /// </summary>
  private static ReportInfo ParseLicense(string json, bool full)
  {
	    JsonPathParser parser = new JsonPathParser();
	    JsonPathParser.ParseResult result = parser.Parse(json);
	    if (result != JsonPathParser.ParseResult.Success)
	    {
		      return null;
	    }
	    ReportInfo info = new ReportInfo();
	    if (full)
	    {
		      info.Number = parser.SelectIntOrDefault(ResourceStrings.GetString(-194188820), 0);
	    }
	    info.Revision = parser.SelectIntOrDefault(ResourceStrings.GetString(-194188611), 0);
	    info.Subject = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188656));
	    info.Summary = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188557));
	    info.Author = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188550));
	    info.Title = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188899));
	    info.Location = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188570));
	    info.Category = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188739));
	    info.Description = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188759));
	    info.Code = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188585));
	    info.Label = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188607));
	    if (full)
	    {
		      info.Notes = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188914));
	    }
	    info.Reference = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188865));
	    info.Source = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188892));
	    info.Destination = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189231));
	    info.Phone = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188669));
	    info.Street = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194188660));
	    if (full)
	    {
		      info.DeletedUtc = LicenseHelper.ParseDate(parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189219)));
		      // Items must already be a list, since ParseRestrictions adds to it and Count is read
		      // right after. The three fallback fields below are only read when no restrictions
		      // were found, matching how the serializer writes them.
		      LicenseHelper.ParseRestrictions(parser, ResourceStrings.GetString(-194189237), ref info.Items);
		      if (info.Items.Count == 0)
		      {
			        info.Region = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189196));
			        info.Contact = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189212));
			        info.Email = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189290));
		      }
		      info.Attempts = parser.SelectIntOrDefault(ResourceStrings.GetString(-194189310), 0);
	    }
	    info.CreatedUtc = LicenseHelper.ParseDate(parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189261)));
	    if (full)
	    {
		      info.ModifiedUtc = LicenseHelper.ParseDate(parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189251)));
		      info.ExpiresUtc = LicenseHelper.ParseDate(parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189267)));
		      info.ArchivedUtc = LicenseHelper.ParseDate(parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189089)));
	    }
	    info.City = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189111));
	    info.Country = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189061));
	    return info;
  }

  public static string SerializeLicense(ReportInfo info)
  {
    return LicenseHelper.SerializeLicenseFull(info, false);
  }

  public static string SerializeLicenseFull(ReportInfo info, bool full)
  {
    return LicenseHelper.SerializeLicenseFormatted(info, full, string.Empty);
  }

  /// <summary>
  /// Builds the JSON by string concatenation. The first field is appended without a leading
  /// separator, and every later one is appended with a separator. Dates are written with a single
  /// resource format string and read back by ParseDate, which rejects text under 10 characters, so
  /// any change to that format has to stay readable there.
  /// </summary>
  public static string SerializeLicenseFormatted(ReportInfo info, bool full, string indent)
  {
	    string json = ResourceStrings.GetString(-194189083);
	    JsonPathParser.AppendIndexed(false, ref json, ResourceStrings.GetString(-194188611), info.Revision, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188656), info.Subject, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188557), info.Summary, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188550), info.Author, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188899), info.Title, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188570), info.Location, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188739), info.Category, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188759), info.Description, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188892), info.Source, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188669), info.Phone, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188660), info.Street, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188585), info.Code, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188607), info.Label, indent);
	    if (full)
	    {
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188914), info.Notes, indent);
	    }
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194188865), info.Reference, indent);
	    if (full)
	    {
		      JsonPathParser.AppendIndexed(true, ref json, ResourceStrings.GetString(-194188820), info.Number, indent);
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189219), info.DeletedUtc.ToString(ResourceStrings.GetString(-194189076)), indent);
		      // Destination is written only in the full form, although ParseLicense reads it in
		      // both forms.
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189231), info.Destination, indent);
		      LicenseHelper.AppendRestrictions(true, ref json, ResourceStrings.GetString(-194189237), info.Items, indent);
		      // Region, Contact and Email are written only when the restriction list is empty, so
		      // they and the restrictions never appear together.
		      if (info.Items.Count == 0)
		      {
			        JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189196), info.Region, indent);
			        JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189212), info.Contact, indent);
			        JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189290), info.Email, indent);
		      }
		      JsonPathParser.AppendIndexed(true, ref json, ResourceStrings.GetString(-194189310), info.Attempts, indent);
	    }
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189261), info.CreatedUtc.ToString(ResourceStrings.GetString(-194189076)), indent);
	    if (full)
	    {
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189251), info.ModifiedUtc.ToString(ResourceStrings.GetString(-194189076)), indent);
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189267), info.ExpiresUtc.ToString(ResourceStrings.GetString(-194189076)), indent);
		      JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189089), info.ArchivedUtc.ToString(ResourceStrings.GetString(-194189076)), indent);
	    }
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189111), info.City, indent);
	    JsonPathParser.AppendField(true, ref json, ResourceStrings.GetString(-194189061), info.Country, indent);
	    json = json + ResourceStrings.GetString(-194189009);
	    return json;
  }
}
