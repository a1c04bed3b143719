// WPF's Thickness and CornerRadius: TorveNor holds the platform's own System.Windows copies of both
extern alias wpf;

global using Thickness = wpf::System.Windows.Thickness;
global using CornerRadius = wpf::System.Windows.CornerRadius;
