/*
 * Represents one selectable profile whose active flag is kept in step with the backend. Setting
 * IsActive to true from the UI pushes Id to the backend's active profile. The flag is stored and
 * change notification raised only if that call does not throw. Assignments that mirror backend
 * state set isCallback first, so nothing is pushed back.
 */
using System;
using System.Windows;

namespace DAXDesktopUI.APIManager
{
    public class ProfileInfo : BindableBase
    {
        public int Id { get; private set; }
        public string Description { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Set before assigning IsActive from backend state so the change is not pushed back. It is
        /// cleared by that assignment, whether or not IsActive changes.
        /// </summary>
        public bool isCallback;

        bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Assigning the current value changes nothing except clearing isCallback below.
                if (isActive != value)
                {
                    // Only activation is forwarded; setting false only updates the local flag.
                    if (value && !isCallback)
                    {
                        try
                        {
                            // Skipped when the feature is disabled or the backend already has this
                            // Id active; the local flag still changes.
                            if (FentetiaGateway.Instance.DAXMgr.FentetiaEnable && (FentetiaGateway.Instance.DAXMgr.ActiveProfile != Id))
                            {
                                FentetiaGateway.Instance.DAXMgr.ActiveProfile = Id;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception leaves isActive unchanged and raises no notification;
                            // only this HResult also shows the demo-locked message.
                            if (ex.HResult == -2003199591)
                            {
                                MessageBox.Show(Application.Current.MainWindow, DAXStrings.MultiLangs.IDS_DEMO_LOCKED_MSG, DAXStrings.MultiLangs.IDS_MAINWND_TITLE);
                            }
                            return;
                        }
                    }
                    SetProperty(ref isActive, value, nameof(IsActive));
                    if (value)
                    {
                        // Feature time is tracked under the profile's Name each time it becomes
                        // active.
                        FentetiaGateway.TrackFeatureTime("Profile", Name);
                    }
                }
                isCallback = false;
            }
        }

        public ProfileInfo(int id)
        {
            this.Id = id;
        }
    }
}
