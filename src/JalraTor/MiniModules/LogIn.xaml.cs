/*
 * Login dialog that posts the user name and the hashed password. On success it stores the returned
 * token in both the requestor and the shared session, publishes the session's permissions through
 * the event aggregator, and closes with a true result. After ShowDialog returns, the caller reads
 * EsPrimeraVez to decide whether to force a password change.
 */
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Moderadores;
using RestSharp;
using System.Windows;
using Mes.Domain.Services;
using Prism.Ioc;
using Prism.Events;
using System.Windows.Input;


namespace JalraTor.MiniModules
{
    /// <summary>
    /// Interaction logic for LogIn.xaml
    /// </summary>
    public partial class LogIn : Window
    {
        private readonly IRequestor requestor;
        private readonly DesktopSession session;

        private IEventAggregator eventAggregator;

        /// <summary>
        /// Only meaningful after the dialog returns true; it stays false when the login fails.
        /// </summary>
        public bool EsPrimeraVez;


        public LogIn(IContainerProvider containerProvider) 
        {
            InitializeComponent();
            requestor = containerProvider.Resolve<IRequestor>();
            session = containerProvider.Resolve<DesktopSession>();
            eventAggregator = containerProvider.Resolve<IEventAggregator>();
        }

        private async void btn_LogIn_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button blocks a second request while this one is awaited. It is
            // re-enabled only on failure, because a success closes the window.
            LoginBtn.IsEnabled = false;
            LoginDto loginDto = new LoginDto()
            {
                UserName = usuario_input.Text,
                HashUserPass = pass_input.Password.HashString(),
            };

            var response = await requestor.SendRequest<Mes.Domain.Dto.Auth.AuthResponse<ModeradorOutput>>(Method.Post,
                                                                                                           "api/Moderadores/LogIn",
                                                                                                           loginDto);
            if (response == null)
            {
                MessageBox.Show("Usuario invalido!");
                LoginBtn.IsEnabled = true;
                return;
            }

            // The auth header is added before any later request is sent. The session is
            // initialised before publishing, because the published Permisos are read from it.
            requestor.AddJwtAuth(response.Token);
            session.InitSession(response.Token, response.User);
            EsPrimeraVez = response.User.PrimeraVez;
            eventAggregator.GetEvent<SetPermissionEvent>().Publish(session.Permisos);
            
            this.DialogResult = true;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the user field moves focus to the password field. In the password field it
            // submits, but only while the button is enabled, so a pending request is not sent
            // twice.
            if(e.Key == Key.Enter)
            {
                if(usuario_input.IsFocused)
                {
                    pass_input.Focus();
                }
                else if(pass_input.IsFocused && LoginBtn.IsEnabled)
                {
                    // The handler is called directly with null arguments, which it never reads.
                    btn_LogIn_Click(this, null);
                }
            }
        }
    }
}
