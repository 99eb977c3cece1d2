namespace MaschinenStoppSetup
{
    public partial class App : System.Windows.Application
    {
    }
}
