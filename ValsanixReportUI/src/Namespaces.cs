// Some shipped files import these namespaces although none of their types is used any more;
// declaring the namespaces keeps those using directives valid.
namespace Valsanix.Report.Common.Exceptions
{
}

namespace Valsanix.Report.Common.Models
{
}

namespace Valsanix.Report.UI.Wrappers.Base
{
}
