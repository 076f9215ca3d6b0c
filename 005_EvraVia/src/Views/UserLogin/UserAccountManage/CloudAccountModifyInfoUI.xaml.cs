/*
 * Shows a cloud account's profile in the form fields and writes the edited values back to that
 * account before sending it to the cloud. SetCloudLoginedInfo has to be called first: it stores
 * the account object that InitView reads and HandleSaveAccountInfoToCloud edits, and until then
 * InitView returns without doing anything. The save reads the controls on the UI thread and copies
 * gender, phone, last name and first name into the shared object. It then calls
 * CloudAccountBusiness.ModifyAccountInfo and shows a notification if the call reports an error
 * message. Every public method catches its own exceptions and passes them to ExceptionHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.WebModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;

namespace EvraVia.Views.UserLogin.UserAccountManage
{
    /// <summary>
    /// cloud account info
    /// </summary>
    public partial class CloudAccountModifyInfoUI : UserControl
    {
        /// <summary>
        /// Account shared by all methods: set by SetCloudLoginedInfo, shown by InitView, and edited
        /// in place on save before being passed by ref to the cloud call.
        /// </summary>
        AccountInfoInCloud _objAccountInfoInCloud;
        public CloudAccountModifyInfoUI( )
        {
            try
            {
                InitializeComponent( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// set cloud account
        /// </summary>
        /// <param name="objAccountInfoInCloud"></param>
        public void SetCloudLoginedInfo( ref AccountInfoInCloud objAccountInfoInCloud )
        {
            try
            {
                // The field keeps the caller's reference to the account, so edits made on save
                // land on that same account object.
                _objAccountInfoInCloud = objAccountInfoInCloud;
                InitView( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// show cloud account info
        /// </summary>
        public void InitView( )
        {
            try
            {
                if ( null == _objAccountInfoInCloud )
                {
                    return;
                }

                // Invoke runs the lambda synchronously on the UI thread, so this method can also
                // be called from a worker thread.
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    FirstNameInfoText.Text = _objAccountInfoInCloud.NickName;
                    LastNameInfoText.Text = _objAccountInfoInCloud.Name;
                    EmailInfoText.Text = _objAccountInfoInCloud.OperateKey;
                    // Male and Auto both check the male button, and any other value checks female;
                    // for example, a stored Auto gender shows as male and is saved back as Male.
                    if ( ( _objAccountInfoInCloud.Gender == ( int ) CloudUserGender.Male ) ||
                        ( _objAccountInfoInCloud.Gender == ( int ) CloudUserGender.Auto ) )
                    {
                        MaleSelection.IsChecked = true;
                    }
                    else
                    {
                        FemaleSelection.IsChecked = true;
                    }

                    PhoneInfoText.Text = _objAccountInfoInCloud.PhoneNo;
                    CloudAccountRegionText.Text = _objAccountInfoInCloud.Country;
                } ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// save account info to cloud
        /// </summary>
        public bool HandleSaveAccountInfoToCloud( )
        {
            // Stays false if an exception is thrown before the cloud call returns, including any
            // exception raised inside the Invoke below.
            bool bIsRuning = false;
            try
            {
                string sErrorMsg;
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    string sUserFirstName = FirstNameInfoText.Text;
                    string sUserLastName = LastNameInfoText.Text;
                    string sUserEmail = EmailInfoText.Text;
                    // A null IsChecked counts as false, so the gender saved is Female.
                    bool bIsMale = MaleSelection.IsChecked.GetValueOrDefault( );
                    string sPhone = PhoneInfoText.Text;
                    // Only gender, phone, last name and first name are copied back, so edits to
                    // the email and region fields are not saved here.
                    _objAccountInfoInCloud.Gender = ( ( bIsMale ) ?
                        ( ( int ) CloudUserGender.Male ) : ( ( int ) CloudUserGender.Female ) );
                    _objAccountInfoInCloud.PhoneNo = sPhone;
                    _objAccountInfoInCloud.Name = sUserLastName;
                    _objAccountInfoInCloud.NickName = sUserFirstName;
                } ) );

                //update cloud
                int nErrorCode;
                // The account is passed by ref, so the call may replace the field's object. Its
                // bool result becomes this method's return value.
                bIsRuning = CloudAccountBusiness.ModifyAccountInfo( ref _objAccountInfoInCloud , out nErrorCode , out sErrorMsg );
                // A notification is shown only when the error code is nonzero and the message is
                // non-empty; a failure with an empty message gives no tip.
                if ( nErrorCode != 0 && sErrorMsg != null && sErrorMsg.Length > 0 )
                {
                    try
                    {
                        //tip
                        this.Dispatcher.Invoke( new System.Action( ( ) =>
                        {
                            NotificationViewModule.TranslateMsgToNotify( VMSTaskType.AccountTask , sErrorMsg );
                        } ) );
                    }
                    catch ( Exception objEx )
                    {
                        ExceptionHelper.ExceptionParser( false , ref objEx );
                    }
                }
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }

            return bIsRuning;
        }
    }
}
