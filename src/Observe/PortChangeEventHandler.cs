namespace Observe
{
	/// <summary>
	/// A delegate to handle PortChangeEvent events
	/// </summary>
	public delegate void PortChangeEventHandler(object sender, PortChangeEventArgs e);
}
