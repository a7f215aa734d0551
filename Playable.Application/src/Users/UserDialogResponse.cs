/*
 * Named dialog answers, each holding only a label in Text. Cancel exists in both sets as two
 * separate objects with equal text. Since no equality override exists, the two compare unequal by
 * reference.
 */
namespace Playable.Application.Users
{
    public class UserDialogResponse
    {
        public static UserDialogResponse Ok = new UserDialogResponse("OK");
        public static UserDialogResponse Cancel = new UserDialogResponse("Cancel");

        /// <summary>
        /// Leaves Text null.
        /// </summary>
        public UserDialogResponse() { }

        public UserDialogResponse(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public static class UserDialogResponses
    {
        public static UserDialogResponse Cancel = new UserDialogResponse("Cancel");
        public static UserDialogResponse Yes = new UserDialogResponse("Yes");
        public static UserDialogResponse No = new UserDialogResponse("No");
        public static UserDialogResponse Save = new UserDialogResponse("Save");
        public static UserDialogResponse DontSave = new UserDialogResponse("Don't Save");
    }
}
