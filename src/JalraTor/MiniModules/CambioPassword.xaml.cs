/*
 * Dialog that sets a new password for the logged-in moderator. It requires both fields to be
 * filled and equal. It then sends the hashed password with the session's moderator id as a PUT
 * request. It closes with a true result only when the server returns a response; any other close
 * makes App end the process.
 */
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using Mes.Domain.Dto.Moderadores;
using Mes.Domain.Services;
using Prism.Ioc;
using RestSharp;
using System.Windows;

namespace JalraTor.MiniModules
{
    /// <summary>
    /// Interaction logic for CambioPassword.xaml
    /// </summary>
    public partial class CambioPassword : Window
    {
        private readonly IRequestor requestor;
        private readonly DesktopSession session;

        /// <summary>
        /// These are the same singletons that LogIn used, so the session already holds the
        /// moderator id.
        /// </summary>
        public CambioPassword(IContainerProvider containerProvider)
        {
            InitializeComponent();
            requestor = containerProvider.Resolve<IRequestor>();
            session = containerProvider.Resolve<DesktopSession>();
        }

        private async void LoginBtn_Click(object sender, RoutedEventArgs e)
        {


            // Input made only of whitespace counts as empty.
            if (string.IsNullOrWhiteSpace(pass_input1.Password) || string.IsNullOrWhiteSpace(pass_input2.Password))
            {
                MessageBox.Show("Los campos no pueden ir vacios");
                return;
            }

            // The comparison is exact, so "abc" and "abc " do not match.
            if (pass_input1.Password != pass_input2.Password)
            {
                MessageBox.Show("La contraseñas no coinciden");
                return;
            }




            // Only the hash is sent, built by the same HashString extension that LogIn applies, so
            // the stored value matches what later logins send.
            UpdatePassword updatePassword = new UpdatePassword()
            {
                Id = session.ModeradorId,
                Password = pass_input1.Password.HashString(),
            };

            // A null response means the server did not change the password: the dialog stays open.
            var response = await requestor.SendRequest<ModeradorOutput>(Method.Put,
                                                                        "api/Moderadores/ChangePassword",
                                                                        updatePassword);
            if (response == null)
            {
                MessageBox.Show("No se pudo actualizar la contraseña");
                return;
            }

            MessageBox.Show("La contraseña se actualizo con exito");
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
