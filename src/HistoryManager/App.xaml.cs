using System.Windows;

namespace HistoryManager
{
    public partial class App : Application
    {

    }
}
