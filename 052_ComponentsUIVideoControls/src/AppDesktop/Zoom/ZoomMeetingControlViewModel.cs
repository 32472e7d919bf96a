/*
 * Drives the Zoom session through the shared static ZoomApplication object. It writes XML
 * parameters and then an action to its Authentication or Control part, and copies their State and
 * Action back into bindable properties. On construction it either refreshes a stored token or
 * opens a one-shot localhost HttpListener that waits for the sign-in page to post the login
 * result. Login pushes the tokens to Authentication; once that reports ACTIVE, LoginState becomes
 * Ready and StartMeeting or JoinMeeting can send START or RESUME. Dispose must run when the window
 * closes, because the handlers are attached to a static object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Net;
using System.Runtime.InteropServices;
using AuthStateEnum = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum;
using AuthActionEnum = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum;
using ControlStateEnum = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum;
using ControlActionEnum = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum;
using Framework.UI.Video.Teleconferencing;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using Components.UI.Config;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    
    public sealed class ZoomMeetingControlViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The window appends this value to the sign-in page URL, and LOCAL_CALLBACK_URL builds the
        /// HttpListener prefix from it, so both sides use the same port.
        /// </summary>
        public const uint CALLBACK_PORT = 3502;
        /// <summary>
        /// Static and shared by every instance, so any state left by an earlier window is still
        /// present when a new view model subscribes.
        /// </summary>
        public static readonly TeleconferencingApplication ZoomApplication = new TeleconferencingApplication("zoom_app");
        private static readonly string LOCAL_CALLBACK_URL = $"http://localhost:{CALLBACK_PORT}/";
        private HttpListener m_listener;
        /// <summary>
        /// Lets the switch to Ready happen only once per instance, on the first ACTIVE
        /// authentication state seen.
        /// </summary>
        private bool m_hasAuthenticated = false;

        public event PropertyChangedEventHandler PropertyChanged;

        private ZoomLoginState m_loginState = ZoomLoginState.WaitingForUser;
        
        public ZoomLoginState LoginState
        {
            get => m_loginState;

            // Going back to WaitingForUser also sets IsInLoadingState to false.
            set
            {
                if (m_loginState == value){ return; }
                m_loginState = value;

                if (m_loginState == ZoomLoginState.WaitingForUser)
                {
                    IsInLoadingState = false;
                }
                
                NotifyPropertyChanged();
            }
        }
        
        private ServiceResponse m_serviceResponse;

        public ServiceResponse ServiceResponse
        {
            get => m_serviceResponse;

            set
            {
                if (m_serviceResponse == value){ return; }

                m_serviceResponse = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true. Among this class's own methods, only LoginState becoming WaitingForUser
        /// sets it back to false.
        /// </summary>
        private bool m_isInLoadingState = true;

        /// <summary>
        /// Inverse view of m_isInLoadingState. Both setters raise notifications for both names, so
        /// bindings to either side stay in step.
        /// </summary>
        public bool IsNotInLoadingState
        {
            get => !m_isInLoadingState;

            set
            {
                if (m_isInLoadingState == !value){ return; }

                m_isInLoadingState = !value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsInLoadingState));
            }
        }

        public bool IsInLoadingState
        {
            get => m_isInLoadingState;

            set
            {
                if (m_isInLoadingState == value){ return; }

                m_isInLoadingState = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsNotInLoadingState));
            }
        }

        private bool m_canJoinMeeting = false;

        public bool CanJoinMeeting
        {
            get => m_canJoinMeeting;

            set
            {
                if (m_canJoinMeeting == value) { return; }

                m_canJoinMeeting = value;
                NotifyPropertyChanged();
            }
        }

        private Meeting m_selectedMeeting = null;

        public Meeting SelectedMeeting
        {
            get => m_selectedMeeting;

            set
            {
                if(m_selectedMeeting == value) { return; }
                m_selectedMeeting = value;

                NotifyPropertyChanged();
            }
        }

        private bool m_enableMic = false;

        public bool EnableMic
        {
            get => m_enableMic;

            set
            {
                if (m_enableMic == value) { return; }

                m_enableMic = value;
                NotifyPropertyChanged();
            }
        }

        private bool m_enableCamera = false;

        public bool EnableCamera
        {
            get => m_enableCamera;

            set
            {
                if (m_enableCamera == value) { return; }

                m_enableCamera = value;
                NotifyPropertyChanged();
            }
        }

        private bool m_muteParticipants = false;

        public bool MuteParticipants
        {
            get => m_muteParticipants;

            set
            {
                if (m_muteParticipants == value) { return; }

                m_muteParticipants = value;
                NotifyPropertyChanged();
            }
        }
        
        private string m_joinMeetingId = null;

        public string JoinMeetingId
        {
            get => m_joinMeetingId ?? "";

            // Non-numeric text is not stored and turns joining off; null and empty are stored. A
            // stored value allows joining only at nine or more characters. For example,
            // "123456789" allows it, "12345" does not, and "12a" keeps the old value with joining
            // off. ulong.TryParse also accepts surrounding whitespace, which JoinMeeting trims
            // off.
            set
            {
                if (!string.IsNullOrEmpty(value) && !ulong.TryParse(value, out _))
                {
                    CanJoinMeeting = false;
                    return;
                }
                
                if(m_joinMeetingId == value) { return; }

                m_joinMeetingId = value;
                CanJoinMeeting = value is { Length: >= 9 };
                NotifyPropertyChanged();
            }
        }
        
        private string m_title = "Zoom";

        public string Title
        {
            get => m_title;

            set
            {
                if(m_title == value) { return; }

                m_title = value;
                NotifyPropertyChanged();
            }
        }

        private ControlStateEnum m_controlState;

        public ControlStateEnum ControlState
        {
            get => m_controlState;
            // Set only by Zoom_PropertyChanged from ZoomApplication.Control.State; the window
            // closes itself when this notifies ACTIVE.
            private set
            {
                if (m_controlState == value) { return; }
                m_controlState = value;
                NotifyPropertyChanged();
            }
        }

        private ControlActionEnum m_controlAction;

        public ControlActionEnum ControlAction
        {
            get => m_controlAction;
            private set
            {
                if (m_controlAction == value) { return; }
                m_controlAction = value;
                NotifyPropertyChanged();
            }
        }

        private AuthStateEnum m_authState;

        public AuthStateEnum AuthenticationState
        {
            get => m_authState;
            private set
            {
                if (m_authState == value) { return; }
                m_authState = value;
                NotifyPropertyChanged();
            }
        }

        private AuthActionEnum m_authenticationAction;

        public AuthActionEnum AuthenticationAction
        {
            get => m_authenticationAction;
            private set
            {
                if (m_authenticationAction == value) { return; }
                m_authenticationAction = value;
                NotifyPropertyChanged();
            }
        }

        private bool m_errored;

        public bool Errored
        {
            get => m_errored;
            // Unlike the other setters, this one always notifies, even when the value does not
            // change.
            set
            {
                m_errored = value;
                NotifyPropertyChanged();
            }
        }

        private string m_errorMessage = string.Empty;

        public string ErrorMessage
        {
            get => m_errorMessage;

            set
            {
                if(m_errorMessage == value) { return; }

                m_errorMessage = value;
                NotifyPropertyChanged();
            }
        }

        
        public ZoomMeetingControlViewModel()
        {
            // With no stored code, the listener starts before the subscriptions below are
            // attached. Otherwise the rest of RefreshToken continues after the refresh request
            // completes.
            RefreshToken();
            ZoomApplication.PropertyChanged += Zoom_PropertyChanged;
            ZoomApplication.Control.PropertyChanged += Zoom_PropertyChanged;
            ZoomApplication.Authentication.PropertyChanged += Zoom_PropertyChanged;
        }

        /// <summary>
        /// A null result covers both a missing or unreadable stored code and a failed refresh
        /// request; either way the interactive callback path is used.
        /// </summary>
        private async void RefreshToken()
        {
            var response = await ZoomTokenStore.TryRefreshTokenAsync();

            if (response == null)
            {
                // Start a local webserver to wait for the callback when authentication is done
                // The expectation is that the web clients will do the user authentication and send back the message to this address
                StartHttpListener();
            }
            else
            {
                Login(response);
            }
        }

        /// <summary>
        /// Called from the listener's background task as well as after a refresh, so all writes go
        /// through the UI dispatcher. The first meeting in the list becomes the selection, or null
        /// if the list is empty. Parameters is set before Action, so the JWT and ZAK are in place
        /// when ADD is issued.
        /// </summary>
        private void Login(ServiceResponse response)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ServiceResponse = response;
                LoginState = ZoomLoginState.WaitingForZoom;
                SelectedMeeting = response.MeetingsInfo.Meetings.FirstOrDefault();
                Title = "Zoom - " + ServiceResponse.UserInfo.Email;
            });
            
            Application.Current.Dispatcher.Invoke(() =>
            {
                var parameters = new ZoomAuthenticationParameters()
                {
                    Jwt = response.Jwt,
                    Zak = response.Zak
                };
                
                ZoomApplication.Authentication.Parameters = Components.UI.VideoControls.AppDesktop.Zoom.XmlUtil<ZoomAuthenticationParameters>.Serialize(parameters);
                ZoomApplication.Authentication.Action = AuthActionEnum.ADD;
            });
        }

        /// <summary>
        /// Attached to ZoomApplication and to both of its parts, so any change re-reads all four
        /// values on the UI thread before the checks below use them.
        /// </summary>
        private void Zoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ControlState = ZoomApplication.Control.State;
                ControlAction = ZoomApplication.Control.Action;
                AuthenticationState = ZoomApplication.Authentication.State;
                AuthenticationAction = ZoomApplication.Authentication.Action;
            });
            
            if (!m_hasAuthenticated && AuthenticationState == AuthStateEnum.ACTIVE)
            {
                m_hasAuthenticated = true;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoginState = ZoomLoginState.Ready;
                });
            }

            // Error is cleared before State and Action are reset. If those writes raise this
            // handler again, the IsNullOrEmpty check fails, so the error is reported only once.
            if (ControlState == ControlStateEnum.ERRORED && !string.IsNullOrEmpty(ZoomApplication.Control.Error))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Errored = true;
                    ErrorMessage = "An error occurred when trying to start Zoom: " + ZoomApplication.Control.Error;
                    NotificationSystem.Instance.AddMessage(ErrorMessage, PriorityLevel.ERROR);
                });

                ZoomApplication.Control.Error = null;
                ZoomApplication.Control.State = ControlStateEnum.INACTIVE;
                ZoomApplication.Control.Action = ControlActionEnum.NONE;
            }
            
            // Same reporting and reset pattern, applied to authentication errors.
            if (AuthenticationState == AuthStateEnum.ERRORED && !string.IsNullOrEmpty(ZoomApplication.Authentication.Error))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Errored = true;
                    ErrorMessage = "An error occurred during Zoom authentication: " + ZoomApplication.Authentication.Error;
                    NotificationSystem.Instance.AddMessage(ErrorMessage, PriorityLevel.ERROR);
                });
                
                ZoomApplication.Authentication.Error = null;
                ZoomApplication.Authentication.State = AuthStateEnum.INACTIVE;
                ZoomApplication.Authentication.Action = AuthActionEnum.NONE;
            }

            
        }

        /// <summary>
        /// Sends nothing without a selected meeting. Parameters are serialized before Action is set
        /// to START, matching the order used in Login.
        /// </summary>
        public void StartMeeting()
        {
            if (SelectedMeeting == null)
            {
                return;
            }

            IsInLoadingState = true;
            
            var meetingParams = new ZoomMeetingParameters()
            {
                EnableMic = this.EnableMic,
                UserName = "IxteZo",
                EnableCamera = this.EnableCamera,
                MuteParticipants = this.MuteParticipants,
                MeetingNumber = SelectedMeeting.MeetingId
            };

            LoginState = ZoomLoginState.JoiningCall;
            ZoomApplication.Control.Parameters = XmlUtil<ZoomMeetingParameters>.Serialize(meetingParams);
            ZoomApplication.Control.Action = ControlActionEnum.START;
        }

        /// <summary>
        /// Acts only while the meeting is ACTIVE. The window passes its display's top-left corner,
        /// so top becomes YPosition and left becomes XPosition.
        /// </summary>
        public void MoveToAppDesktop(int top, int left)
        {
            if (ControlState != ControlStateEnum.ACTIVE)
            {
                return;
            }
            var windowParameters = new ZoomWindowParameters()
            {
                YPosition = top,
                XPosition = left
            };
            
            ZoomApplication.Control.Parameters = XmlUtil<ZoomWindowParameters>.Serialize(windowParameters);
            ZoomApplication.Control.Action = ControlActionEnum.CHANGE_STATE;
        }

        /// <summary>
        /// Joins by a typed id using RESUME rather than START. MuteParticipants is not set here, so
        /// it serializes as false. An id that fails to parse after trimming sends nothing and
        /// leaves the loading state unchanged.
        /// </summary>
        public void JoinMeeting()
        {
            if (!ulong.TryParse(m_joinMeetingId.Trim(), out var parsedMeetingId))
            {
                return;
            }

            IsInLoadingState = true;
            
            var isVectar = IsVectar();
            
            var meetingParams = new ZoomMeetingParameters()
            {
                EnableMic = this.EnableMic,
                UserName = isVectar ? "Vectar" : "IxteZo",
                EnableCamera = this.EnableCamera,
                MeetingNumber = parsedMeetingId
            };

            LoginState = ZoomLoginState.JoiningCall;
            ZoomApplication.Control.Parameters = XmlUtil<ZoomMeetingParameters>.Serialize(meetingParams);
            ZoomApplication.Control.Action = ControlActionEnum.RESUME;

        }

        /// <summary>
        /// Handles a single request. It reads the data query parameter, and only a value that
        /// deserializes into a ServiceResponse is saved and used to log in, after which the
        /// listener closes. Empty or unreadable data ends the task without waiting for another
        /// request.
        /// </summary>
        private void StartHttpListener()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(LOCAL_CALLBACK_URL);
            m_listener.Start();
            
            Task.Run(async () =>
            {
                try
                {
                    var context = await m_listener.GetContextAsync();
                    var data = context.Request.QueryString["data"];

                    if (string.IsNullOrEmpty(data))
                    {
                        return;
                    }
                    
                    if (!ServiceResponse.TryDeserialize(data, out var serviceResponse))
                    {
                        return;
                    }
                    
                    ZoomTokenStore.Save(serviceResponse);
                    Login(serviceResponse);
                    m_listener.Close();
                }
                catch (Exception e)
                {
                    // Any exception here is written to debug output, including one that ends the
                    // pending GetContextAsync when CancelLogin closes the listener.
                    FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput(e.Message, "zoom_app");
                }
            });
        }

        /// <summary>
        /// m_listener is null when a stored token was refreshed instead, and the null-conditional
        /// then skips the close.
        /// </summary>
        private void CancelLogin()
        {
            try
            {
                m_listener?.Close();
                LoginState = ZoomLoginState.WaitingForUser;
            }
            catch (Exception)
            {
                // Just explicitly do nothing
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without
        /// arguments. An empty name is dropped rather than raised.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Removes the constructor's handlers from the static ZoomApplication; otherwise it would
        /// keep this instance reachable and reacting after the window closes. Authentication.Action
        /// is reset to NONE on the UI thread.
        /// </summary>
        public void Dispose()
        {
            CancelLogin();
            
            ZoomApplication.PropertyChanged -= Zoom_PropertyChanged;
            ZoomApplication.Control.PropertyChanged -= Zoom_PropertyChanged;
            ZoomApplication.Authentication.PropertyChanged -= Zoom_PropertyChanged;
            Application.Current.Dispatcher.Invoke(() =>
            {
                ZoomApplication.Authentication.Action = AuthActionEnum.NONE;
            });
        }

        /// <summary>
        /// Returns true for three ProductType values; the result only changes the UserName that
        /// JoinMeeting sends.
        /// </summary>
        private static bool IsVectar()
        {
            var productType = Access.ProductType();
            switch (productType)
            {
                case ProductType.pIxtezoVectar:
                case ProductType.pIxtezoVectarSD:
                case ProductType.pIxtezoVectarHD:
                    return true;
                default:
                    return false;
            }
        }
    }
}
