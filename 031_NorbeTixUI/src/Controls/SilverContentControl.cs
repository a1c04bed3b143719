using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;

namespace NorbeTix.UI.Controls {
}
