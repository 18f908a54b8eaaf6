using System.Windows;

namespace SportsMerge
{
    public partial class App : Application
    {
    }
}
