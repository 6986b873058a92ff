using System;

namespace DAppSdk
{
	/// <summary>
	/// Marks a view field that hot-fixed code may reach; a marker only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DHotfixNeedReferenceAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a method that hot-fixed code may replace, under the given mapping name; a marker only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DHotfixMethodMappingAttribute : Attribute
	{
		public string Mapping { get; private set; }

		public DHotfixMethodMappingAttribute(string mapping)
		{
			Mapping = mapping;
		}
	}
}
