/*
 * Preference kinds that Newtonsoft.Json writes as strings: Discount as "percent", Gift as "gift".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Clients.ObneDex.Enum
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum PreferenceType
	{
		[EnumMember(Value = "percent")]
		Discount,
		[EnumMember(Value = "gift")]
		Gift
	}
}
