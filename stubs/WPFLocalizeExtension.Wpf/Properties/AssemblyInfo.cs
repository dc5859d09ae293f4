// Stand-in for WPFLocalizeExtension's XAML namespace: views write
// xmlns:lex="http://wpflocalizeextension.codeplex.com" and {lex:Loc Key}.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Providers")]
[assembly: XmlnsPrefix("http://wpflocalizeextension.codeplex.com", "lex")]
