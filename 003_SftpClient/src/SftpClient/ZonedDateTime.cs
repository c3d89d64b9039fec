/*
 * Holds a DateTime plus an optional time zone, and converts between date text and that pair.
 * ParseAsnTime picks an exact format from the length of an ASN.1 UTCTime or GeneralizedTime string
 * and hands it to ParseInto. ParseInto strips a trailing Z or ±hhmm offset, parses the rest and
 * records the zone. Free-form strings go through ParseDateTime, which tries every ParseFormats
 * pattern, retries once with a zone abbreviation replaced by its offset, and can shift the result
 * by an hour for daylight saving. Output goes through GetDateTime or ToUtc, which fold the stored
 * zone into the value, and then through en-US formatting.
 */
#pragma warning disable 1591

using System;
using System.Globalization;
using SftpClient;

namespace SftpClient
{
    internal sealed class ZonedDateTime {

        // Date and time with an optional time zone offset.

        //This is the backing date component.
        private System.DateTime dateValue;
        /// <summary>
        /// Reads two-digit-year UTCTime when utcTime is true and four-digit-year GeneralizedTime
        /// otherwise. The format is chosen from the text length and the kind of zone suffix, and
        /// any length not listed throws EngineException 202 quoting the original text.
        /// </summary>
        public static ZonedDateTime ParseAsnTime(string text, bool utcTime)
        {
            string original = text;
            ZonedDateTime result = new ZonedDateTime();
            int year, length;
            if (utcTime) {
                // Two-digit years above 50 are read as 19xx, all others as 20xx.
                year = int.Parse(StringHelper.TZ(text, 0, 2));
                if (year > 50) {
                    text = "19" + text;
                }
                else {
                    text = "20" + text;
                }
                // Lengths include the added century: yyMMddHHmm plus Z is 11 characters and
                // becomes 13, or 15 with seconds; the ±hhmm forms become 17 and 19.
                length = text.Length;
                if (text.EndsWith("Z", System.StringComparison.Ordinal)) {
                    if (length == 13) {
                        return result.ParseInto("yyyyMMddHHmmZ", text);
                    }
                    else if (length == 15) {
                        return result.ParseInto("yyyyMMddHHmmssZ", text);
                    }
                    else {
                        // Invalid UTCTime format
                        throw new EngineException(202, "Invalid UTCTime '" + original + "'");
                    }
                }
                else if (text.Contains("-") || text.Contains("+")) {
                    if (length == 17) {
                        return result.ParseInto("yyyyMMddHHmmzzz", text);
                    }
                    else if (length == 19) {
                        return result.ParseInto("yyyyMMddHHmmsszzz", text);
                    }
                    else {
                        // Invalid UTCTime format
                        throw new EngineException(202, "Invalid UTCTime '" + original + "'");
                    }
                }
                else {
                    // Invalid UTCTime format
                    throw new EngineException(202, "Invalid UTCTime '" + original + "'");
                }
            }
            else {
                // The length determines the GeneralizedTime format to use.
                int size = text.Length;
                // Without a + or - the text is either zoneless or ends in Z. The Z is removed from
                // the text here but added back to the format, which ParseInto reads as a request
                // for UTC.
                if (!text.Contains("-") && !text.Contains("+")) {
                    string zoneSuffix = "";
                    if (text.EndsWith("Z", System.StringComparison.Ordinal)) {
                        // We track this so that we can identify if this date string is UTC time or not.
                        zoneSuffix = "Z";
                        text = StringHelper.TZ(text, 0, text.Length - 1);
                        size = size - 1;
                    }
                    // Sizes count characters without the Z, so 16 to 18 are 14 digits, a dot, and
                    // one to three fraction digits.
                    if (size == 10) {
                        // yyyyMMddHH
                        return result.ParseInto("yyyyMMddHH" + zoneSuffix, text);
                    }
                    else if (size == 12) {
                        // yyyyMMddHHmm
                        return result.ParseInto("yyyyMMddHHmm" + zoneSuffix, text);
                    }
                    else if (size == 14) {
                        // yyyyMMddHHmmss
                        return result.ParseInto("yyyyMMddHHmmss" + zoneSuffix, text);
                    }
                    else if (size == 16) {
                        // yyyyMMddHHmmss.[f]{1,3}
                        return result.ParseInto("yyyyMMddHHmmss.f" + zoneSuffix, text);
                    }
                    else if (size == 17) {
                        // yyyyMMddHHmmss.[f]{1,3}
                        return result.ParseInto("yyyyMMddHHmmss.ff" + zoneSuffix, text);
                    }
                    else if (size == 18) {
                        // yyyyMMddHHmmss.[f]{1,3}
                        return result.ParseInto("yyyyMMddHHmmss.fff" + zoneSuffix, text);
                    }
                    else {
                        throw new EngineException(202, "Invalid UTCTime '" + original + "'");
                    }
                }
                else if (size == 15) {
                    return result.ParseInto("yyyyMMddHHzzz", text);
                }
                else if (size == 17) {
                    return result.ParseInto("yyyyMMddHHmmzzz", text);
                }
                else if (size == 19) {
                    return result.ParseInto("yyyyMMddHHmmsszzz", text);
                }
                else if (size == 21) {
                    return result.ParseInto("yyyyMMddHHmmss.fzzz", text);
                }
                else if (size == 22) {
                    return result.ParseInto("yyyyMMddHHmmss.ffzzz", text);
                }
                else if (size == 23) {
                    return result.ParseInto("yyyyMMddHHmmss.fffzzz", text);
                }
                else {
                    throw new EngineException(202, "Invalid UTCTime '" + original + "'");
                }
            }
        }
        /// <summary>
        /// Formats the current local time with the FormatDate rules.
        /// </summary>
        public static string FormatNow(string format)
        {
            return new ZonedDateTime().Format(format);
        }
        // Version of ParseDate that uses supportedDateFormats.
        internal static System.DateTime ParseDateTime(string text)
        {
            // Always asks for the daylight-saving adjustment.
            return ParseWithFormats(text, true);
        }
        
        // Version of ParseDate that uses supportedDateFormats.
        internal static System.DateTime ParseWithFormats(string text, bool adjustDaylight)
        {
            return ParseExactWithFallback(text, ParseFormats, adjustDaylight);
        }
        
        // This method will return the associated DateTime from a string that represents a formatted date.
        internal static System.DateTime ParseExactWithFallback(string text, string[] formats, bool adjustDaylight)
        {
            // Every failure, including a failed retry and the rethrown first error, ends as
            // EngineException 202 from the outer catch.
            try {
                System.DateTime parsed;
                try {
                    // en-US names and patterns are used whatever the current culture, and
                    // AllowWhiteSpaces lets extra leading, trailing and inner spaces pass.
                    parsed = System.DateTime.ParseExact(text, formats, formatInfo, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                catch (System.Exception error) {
                    // If parsing fails, replace a trailing zone abbreviation with its offset and try again.
                    var zones = new string[] {
                        "ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00", "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00", "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00", "AWDT",
                        "+09:00", "AWST", "+08:00", "BAT", "+03:00", "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00", "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30", "CAST",
                        "+09:30", "CAT", "-10:00", "CCT", "+08:00", "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00", "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00", "EDT",
                        "-04:00", "EED", "+03:00", "EET", "+02:00", "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00", "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00", "HDT",
                        "-09:00", "HST", "-10:00", "IDLE", "+12:00", "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30", "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00", "MED",
                        "+02:00", "MET", "+01:00", "MEST", "+02:00", "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00", "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00", "NST",
                        "+06:30", "NZ", "+11:00", "NZST", "+12:00", "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00", "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00", "SAST",
                        "+09:00", "SAT", "+09:00", "SDT", "+10:00", "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00", "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00", "UT",
                        "-00:00", "UTC", "-00:00", "UZ10", "+11:00", "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00", "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00", "ZP5",
                        "+05:00", "ZP6", "+06:00", "Z", "+00:00"
                    };
                    // The table holds abbreviation and offset pairs, so the scan steps by 2 and
                    // the first abbreviation that ends the upper-cased text wins. Example: text
                    // ending in PST has those three letters replaced by -08:00, which the zzz
                    // patterns can read.
                    bool found = false;
                    int index = 0;
                    for (index = 0; index < zones.Length; index = index + 2) {
                        if (text.ToUpper().EndsWith(zones[index], System.StringComparison.Ordinal)) {
                            found = true;
                            break;
                        }
                    }
                    
                    // Without a matching abbreviation the first parse error is rethrown; a failed
                    // retry throws its own error. Both become code 202 below.
                    if (found) {
                        text = text.Substring(0, text.Length - zones[index].Length) + zones[index + 1];
                        parsed = System.DateTime.ParseExact(text, formats, formatInfo, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                    }
                    else {
                        throw error;
                    }
                }
                
                // Runs only when ICharsetProvider.W() is true and RuntimeFlags.W() is false, and
                // any error during it is ignored. When the parsed moment and the present differ in
                // daylight saving, the value moves one hour toward the present's state: a summer
                // time parsed in winter loses an hour, and a winter time parsed in summer gains
                // one.
                if (adjustDaylight) {
                    if (ICharsetProvider.W()) {
                        try {
                            if (!RuntimeFlags.W()) {
                                System.TimeZone zone = System.TimeZone.CurrentTimeZone;
                                if (zone.IsDaylightSavingTime(parsed) && !zone.IsDaylightSavingTime(System.DateTime.Now)) {
                                    parsed = parsed.AddHours(-1.0);
                                }
                                else if (!zone.IsDaylightSavingTime(parsed) && zone.IsDaylightSavingTime(System.DateTime.Now)) {
                                    parsed = parsed.AddHours(1.0);
                                }
                            }
                        }  catch  {
                        }
                    }
                }
                return parsed;
            }  catch (System.Exception) {
                throw new EngineException(202, "Date string is in an unknown format.");
            }
        }

        // Returns date in specified format.
        internal static string FormatDate(System.DateTime date, string format)
        {
            // Formats with en-US names, then passes the text to RegexUtil.k with a pattern for a
            // sign, two digits, a colon and two digits, and the substitution $1$2, which keeps
            // both digit groups and drops the colon. Any error, such as an invalid format, becomes
            // code 202.
            try {
                string formatted = date.ToString(format, formatInfo);
                return RegexUtil.k(formatted, "([+-]\\d\\d):(\\d\\d)", "$1$2");
            }  catch (System.Exception ex) {
                throw new EngineException(202, "Could not parse date format string. (" + ex.Message + ")");
            }
        }

        // Returns a new instance of ZonedDateTime that references the current date and time of the system.
        public static ZonedDateTime CreateNow()
        {
            return new ZonedDateTime();
        }

        // Time Zone Info.
        private System.TimeZoneInfo GetTimeZone()
        {
            // Unspecified kind is treated like Local here.
            if (zone == null) {
                // No explicit zone: use UTC or local time based on the stored date's kind.
                if (dateValue.Kind == System.DateTimeKind.Utc)
                    return System.TimeZoneInfo.Utc;
                else
                    return System.TimeZoneInfo.Local;
            }
            else
                return zone;
        }

        // Creates an instance of ZonedDateTime class with its initial value set to the current date and time.
        public ZonedDateTime()
            : this(System.DateTime.Now)
        {
        }

        //Time zone information for the current date.
        private System.TimeZoneInfo zone = null;
        
        // Creates an instance of ZonedDateTime class with its initial value set to the specified date and time. 
        public ZonedDateTime(System.DateTime date)
        {
            // Any zone is cleared, so a value built from a DateTime relies on its Kind alone.
            this.SetValue(date);
        }
        
        private void SetValue(System.DateTime date)
        {
            dateValue = date;
            zone = null;
        }
        
        // Initializes this instance from a date time string given a particular format.
        private ZonedDateTime ParseInto(string format, string text)
        {
            // Works on this instance and returns it. Example: format yyyyMMddHHmmzzz with 17
            // characters of text ending in +0530 parses the first 12 as yyyyMMddHHmm and keeps
            // +0530 as the offset. A format ending in Z parses the text without its Z and marks
            // the result as UTC.
            string original = text;

            // A trailing zzz offset is handled here rather than by ParseExact.
            if (format.EndsWith("zzz", System.StringComparison.Ordinal))
                format = StringHelper.TZ(format, 0, format.Length - 3) + "-XXxx";
            // -XXxx is an internal marker that the zzz rewrite above produces; this branch takes
            // the last five text characters as the offset.
            string offset = "";
            bool isUtc = false;
            if (format.EndsWith("-XXxx", System.StringComparison.Ordinal)) {
                format = format.Substring(0, format.Length - 5);
                offset = text.Substring(text.Length - 5);
                text = text.Substring(0, text.Length - 5);
            }
            else if (format.EndsWith("Z", System.StringComparison.Ordinal)) {
                // The Z may already be gone, since ParseAsnTime strips it for GeneralizedTime, so
                // it is removed only when still there.
                if (text.EndsWith("Z", System.StringComparison.Ordinal))
                    text = text.Substring(0, text.Length - 1);
                format = format.Substring(0, format.Length - 1);
                isUtc = true;
            }
            
            try {
                // SetValue clears zone, so the zone below must be set after this call.
                this.SetValue(System.DateTime.ParseExact(text, format, formatInfo, System.Globalization.DateTimeStyles.AllowWhiteSpaces));
            }
            catch (System.Exception) {
                throw new EngineException(202, "Failed to parse date string '" + original + "'");
            }
            
            if (isUtc)
                zone = System.TimeZoneInfo.Utc;
            else if (offset.Length > 0) {
                // Read the offset as +hhmm or -hhmm and create a matching time zone.
                try {
                    // Example: +0530 gives 5 hours and 30 minutes, 330 minutes in all; -0130 gives
                    // -90. The offset text also serves as the zone's id and names. An unreadable
                    // or rejected offset is ignored and the zone stays null, so the value is then
                    // treated by its Kind alone.
                    int hours = int.Parse(offset.Substring(1, 2));
                    int minutes = int.Parse(offset.Substring(3, 2));
                    bool negative = (offset[0] == '-');
                    minutes = (hours * 60) + minutes;
                    if (negative) {
                        minutes = -minutes;
                    }

                    zone = System.TimeZoneInfo.CreateCustomTimeZone(offset, System.TimeSpan.FromMinutes(minutes), offset, offset);
                }
                catch (System.Exception) {
                }
            }

            return this;
        }

        /// <summary>
        /// When the format ends with zzz, writes the stored zone's own wall time with a colon-free
        /// offset. When it ends with Z, writes UTC; otherwise uses GetDateTime. Example: a zone at
        /// -5 h 30 min is -19,800,000 ms; negated, that is 5 hours and 30 minutes, written -0530.
        /// </summary>
        private string FormatWithOffset(string format)
        {
            // A trailing zzz offset is written here without a colon.
            if (format.EndsWith("zzz", System.StringComparison.Ordinal))
                format = StringHelper.TZ(format, 0, format.Length - 3) + "-XXxx";
            
            try {
                System.DateTime date = this.GetDateTime();
                string offset = "";
                
                if (format.EndsWith("-XXxx", System.StringComparison.Ordinal)) {
                    format = StringHelper.TZ(format, 0, format.Length - 5);
                    // The time is printed in its own zone, with that zone's offset on that date.
                    date = dateValue;

                    // Uses GetUtcOffset on the stored value; for a zone made by ParseInto this is
                    // its fixed offset.
                    int offsetMillis = (int) this.GetTimeZone().GetUtcOffset(date).TotalMilliseconds;
                    
                    // Hours and minutes are each padded to two digits, so +1 h becomes +0100.
                    if (offsetMillis >= 0) {
                        int hours = offsetMillis / 3600000;
                        int minutes = (offsetMillis % 3600000) / 60000;

                        string sign = "+";
                        string hoursText;
                        if (hours >= 10)
                            hoursText = hours.ToString() ?? "";
                        else
                            hoursText = "0" + hours.ToString();
                        string minutesText;
                        if (minutes >= 10)
                            minutesText = minutes.ToString() ?? "";
                        else
                            minutesText = "0" + minutes.ToString();
                        offset = sign + hoursText + minutesText;
                    }
                    else {
                        offsetMillis = -offsetMillis;
                        
                        int negHours = offsetMillis / 3600000;
                        int negMinutes = (offsetMillis % 3600000) / 60000;

                        string negSign = "-";
                        string negHoursText;
                        if (negHours >= 10)
                            negHoursText = negHours.ToString() ?? "";
                        else
                            negHoursText = "0" + negHours.ToString();
                        string negMinutesText;
                        if (negMinutes >= 10)
                            negMinutesText = negMinutes.ToString() ?? "";
                        else
                            negMinutesText = "0" + negMinutes.ToString();
                        offset = negSign + negHoursText + negMinutesText;
                    }
                }
                else if (format.EndsWith("Z", System.StringComparison.Ordinal)) {
                    // The date is converted to UTC, and the trailing Z stays in the format string
                    // passed to ToString.
                    date = this.ToUtc().GetDateTime();
                }
                // offset is empty unless the zzz branch ran.
                return date.ToString(format, formatInfo) + offset;
            }  catch (System.Exception) {
                throw new EngineException(202, "Could not parse date format string.");
            }
        }
        
        // Creates an instance from a date string.
        public ZonedDateTime(string text) : this(ParseDateTime(text))
        {
        }
        
        // Creates an instance of ZonedDateTime class with its initial value set to the time given in milliseconds. 
        public ZonedDateTime(long milliseconds)
        {
            // Counted from the Unix epoch in UTC and then converted to local time, so the result
            // has Local kind and no zone; 0 gives the epoch as shown on the local clock.
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            epoch = epoch.AddMilliseconds(Convert.ToDouble(milliseconds));
            dateValue = epoch.ToLocalTime();
        }
        
        //Converts value of this instance to its equivalent string representation. 
        public override string ToString()
        {
            //We do not want to alter the default string behaviour for Time Zones (z) in ToString() - so we'll create a custom format.
            return Format("MM/dd/yyyy HH:mm:ss"); //Default format.
        }
        
        // Custom DateTime formats.
        public string Format(string format)
        {
            // GetDateTime folds the zone in first, so a value parsed with +0530 on a machine in
            // another zone is formatted as the matching UTC wall time.
            return FormatDate(this.GetDateTime(), format);
        }
        
        public string FormatWithZone(string format)
        {
            // Unlike Format, this writes a trailing zzz as ±hhmm taken from the stored zone.
            return FormatWithOffset(format);
        }
        
        // Gets the value of the current ZonedDateTime expressed as a DateTime structure.
        public System.DateTime GetDateTime()
        {
            // Zone offsets are compared by BaseUtcOffset, the standard offset without daylight
            // saving, and the local comparison runs first. A zone matching local keeps the ticks
            // and marks them Local, and one matching UTC keeps them and marks them Utc. Any other
            // zone has its offset subtracted. Example: 12:00 stored with +0530 becomes 06:30 Utc.
            if (zone != null) {
                //Normalization of times.
                if (zone.BaseUtcOffset.TotalMinutes == System.TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes) {
                    if (dateValue.Kind == System.DateTimeKind.Local)
                        return dateValue;
                    else
                        return new System.DateTime(dateValue.Ticks, System.DateTimeKind.Local);
                }
                else if (zone.BaseUtcOffset.TotalMinutes == System.TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes) {
                    if (dateValue.Kind == System.DateTimeKind.Utc)
                        return dateValue;
                    else
                        return new System.DateTime(dateValue.Ticks, System.DateTimeKind.Utc);
                }
                else {
                    //If the input date time offset isn't the same as the local or utc date time offset, we'll calculate the new time.
                    return new System.DateTime(dateValue.AddMinutes(-zone.BaseUtcOffset.TotalMinutes).Ticks, System.DateTimeKind.Utc);
                }
            }
            else
                return dateValue;
        }
        
        // Gets the value as milliseconds since 1970-01-01 UTC.
        public long ToUnixMilliseconds()
        {
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // DateTime subtraction ignores Kind, so both sides must be UTC wall times, which ToUtc
            // provides. Example: one second after the epoch in UTC gives 1000.
            return (long)(this.ToUtc().GetDateTime() - epoch).TotalMilliseconds;
        }
        
        // Formats the date in UTC.
        public string FormatUtc(string format)
        {
            return FormatDate(this.ToUtc().GetDateTime(), format);
        }
        
        // Gets the UTC date time from this date stamp.
        public ZonedDateTime ToUtc()
        {
            // Returns a new instance and leaves this one unchanged; the new instance is first
            // built for the current time and then overwritten.
            ZonedDateTime utc = new ZonedDateTime();
            if (zone == null) {
                // ToUniversalTime treats Unspecified values as local time. With a zone, its base
                // offset is subtracted instead and the result is marked with the UTC zone.
                utc.dateValue = dateValue.ToUniversalTime();
            }
            else {
                utc.dateValue = this.dateValue.AddMinutes(-zone.BaseUtcOffset.TotalMinutes);
                utc.zone = System.TimeZoneInfo.Utc;
            }
            return utc;
        }
        
        // Returns the year component of the stored date.
        public int GetYear()
        {
            // The stored wall-clock year, without applying the zone.
            return dateValue.Year;
        }
        
        // Adds seconds to the date stamp.
        public ZonedDateTime AddSeconds(int seconds)
        {
            // Changes this instance and returns it for chaining; the zone is kept.
            dateValue = dateValue.AddSeconds(seconds);
            return this;
        }
        
        // Compares this instance with other.
        public int CompareWith(ZonedDateTime other)
        {
            // Both sides are reduced to UTC first, so values stored in different zones compare on
            // a UTC basis; the sign follows DateTime.CompareTo.
            return this.ToUtc().GetDateTime().CompareTo(Convert.ToDateTime(other.ToUtc().GetDateTime()));
        }

        /// <summary>
        /// Each ParseExact in ParseExactWithFallback tries these together. The one-letter entries
        /// are .NET standard patterns resolved through formatInfo. MM/dd/yyyy HH:mm:ss matches
        /// ToString's output, so that text can be read back.
        /// </summary>
        public static string[] ParseFormats =
        {
            //RFC 822/1123, RCF 850/1036.
            "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz",
            "MM/dd/yyyy HH:mm:ss",
            "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
            "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", //LONG OPTIONS
            
            //Other options.
            "R", "s", "U", "u",
            "G", "g", "F", "f",
            "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff",
            "dd-MMM-yyyy HH:mm:ss", "yyyy'-'MM'-'dd HH':'mm':'ss",
            
            //Other date formats.
            "MMM dd yyyy HH:mm:ss"
        };

        /// <summary>
        /// Fixed en-US formatting, so month and day names and the standard patterns do not follow
        /// the current thread's culture.
        /// </summary>
        private static System.Globalization.DateTimeFormatInfo formatInfo = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
    }
}

#pragma warning restore 1591
