/*
 * Base for view controllers that report a user's dialog choice: a subclass assigns Response, which
 * stores the value and raises UserResponded carrying it.
 */
using System;
using AppKit;
using Playable.Application.Events;
using Playable.Application.Users;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views
{
    public abstract class UserRespondableViewController : NSViewController, IUserRespondable
    {
        #region Fields
        private UserDialogResponse _response;
        #endregion

        #region Constructors
        protected UserRespondableViewController(IntPtr handle) : base(handle) { }
        #endregion

        #region Events
        public event EventHandler<Application.Events.EventArgs<UserDialogResponse>> UserResponded;
        #endregion

        #region Properties
        public UserDialogResponse Response
        {
            get { return _response; }
            // Every assignment raises the event, including one that repeats the current value.
            protected set
            {
                _response = value;
                UserResponded?.Invoke(this, new Application.Events.EventArgs<UserDialogResponse>(_response));
            }
        }
        #endregion
    }
}
