/*
 * Time value that starts as UTCTime (tag 23) and turns tag checking off, so decoding accepts any
 * tag; AfterDecode keeps the tag actually read, which lets GeneralizedTime (24) through.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class Asn1Time : Asn1Object
	{
		internal string value;
		public Asn1Time()
		{
			this.value = "";
			this.tag = 23;
			this.SetCheckTag(false);
		}
		public Asn1Time(string value)
		{
			this.value = "";
			this.tag = 23;
			this.value = value;
			this.SetCheckTag(false);
		}
		/// <summary>
		/// A 13-character UTCTime gets its century from the two-digit year: below 50 gives 20xx,
		/// anything else 19xx, so 491231235959Z becomes 20491231235959Z. Other UTCTime lengths, and
		/// tags other than 24, throw. A trailing Z is passed through StringHelper.b.
		/// </summary>
		public string GetFormattedTime()
		{
			string result;
			if (this.tag == 23 && this.value.Length == 13)
			{
				string year = StringHelper.TZ(this.value, 0, 2);
				if (int.Parse(year) < 50)
				{
					result = "20" + this.value;
				}
				else
				{
					result = "19" + this.value;
				}
			}
			else
			{
				if (this.tag != 24)
				{
					throw new EngineException("Could not parse the ASN.1 Date.");
				}
				result = this.value;
			}
			return (result.EndsWith("Z", StringComparison.Ordinal)) ? StringHelper.b(result, new char[]{
				'Z'
			}) : result;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteTaggedBytes(StringHelper.AP(this.value), this.tag);
		}
		protected internal override void AfterDecode()
		{
			this.value = StringHelper.AV(this.content);
			this.tag = this.rawTag;
		}
	}
}
