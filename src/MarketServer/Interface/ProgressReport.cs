namespace ME.MarketServer.Interface
{
	/// <summary>
	/// Hlášení průběhu práce s konektorem; podává ho volající Connectoru.
	/// </summary>
	public interface ProgressReport
	{
		/// <summary>Průběh v procentech (0-100)</summary>
		int RelProgress { set; }

		/// <summary>Uživatel žádá přerušení</summary>
		bool CancelRequired { get; }

		/// <summary>Text právě probíhající činnosti</summary>
		string Label { set; }
	}
}
