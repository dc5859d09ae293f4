/*
 * A view that can be loaded directly with a ReportInformationFile model.
 */
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Views.Base
{
    public interface IUStimulsoftReport : IView
    {
        void Load(ReportInformationFile model);
    }
}
