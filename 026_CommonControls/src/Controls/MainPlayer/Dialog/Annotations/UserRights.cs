/*
 * Plain data holder that pairs a user's ID and login with that user's rights integer, with no
 * behaviour.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{

    public class UserRights
    {
        public int UserID
        {
            get;
            set;
        }
        public int Rights
        {
            get;
            set;
        }
        public string UserLogin
        {
            get;
            set;
        }
    }
}
