namespace Vista
{
	using System.Net.Sockets;
	using System.Windows;
	using System.Windows.Controls;
	using GarraNia;

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	//================================================================
	public partial class App : WpfApplication1.App
	{
	}
}
