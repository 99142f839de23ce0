/*
 * Declares a WPF user control whose only behavior is loading its XAML-defined layout when
 * constructed.
 */
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Prototype
{
    public sealed partial class CloseableHeader : System.Windows.Controls.UserControl
    {
        public CloseableHeader()
        {
            // Builds the XAML content; named child elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
