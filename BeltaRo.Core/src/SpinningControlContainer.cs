using System.Windows.Controls;

namespace BeltaRo.Core
{
    /// <summary>
    /// Provides the base of the widgets whose templates are made of spinners.
    /// </summary>
    public class SpinningControlContainer : Control
    {
    }
}
