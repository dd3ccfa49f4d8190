using System;

namespace NORLANIA.FileHandling
{
	/// <summary>
	/// JSON report store name attribute
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
	public class TestStepJsonReportStoreAttr : Attribute
	{
		/// <summary>
		/// Reference name on report
		/// </summary>
		public string Name;

		/// <summary>
		/// Instance constructor.
		/// </summary>
		public TestStepJsonReportStoreAttr()
		{
			// With no name given, the serializer stores the member under its own name.
			Name = null;
		}

		/// <summary>
		/// Instance constructor.
		/// </summary>
		/// <param name="_name">Using this name instead of property or field name for storing in JSON Report</param>
		public TestStepJsonReportStoreAttr( string _name )
		{
			// Passing null here also falls back to the member name.
			Name = _name;
		}
	}
}
