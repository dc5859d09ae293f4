/*
 * Two enums for message dialogs: the possible answers and the message kinds.
 */
namespace Valsanix.Report.UI.Views.Base
{
    public enum MessageDialogResult
    {
        Yes, No, Ok, Cancel
    }

    public enum MessageDialogType
    {
        Information, Warning, Error
    }
}
