namespace GameAnalyticsSDK
{
	/// <summary> Gender (Android/iOS)
	/// Key  GENDER
	/// </summary>
	public enum GAGender
	{
		/// <summary>
		/// Undefined comes first so the default value 0 means no category was chosen.
		/// </summary>
		Undefined,
		male,
		female
	}
	
	/// <summary> Resource flow type (Android/iOS)
	/// </summary>
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
	
	/// <summary> Progression status (Android/iOS)
	/// </summary>
	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
	
	/// <summary> Error severity (Android/iOS)
	/// </summary>
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
