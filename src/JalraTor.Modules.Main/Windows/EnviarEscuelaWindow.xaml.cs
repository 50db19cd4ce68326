/*
 * Dialog that sends an email to the current session's school. When it loads, it fetches the school
 * record through the REST requestor. On save, it builds the email from the subject and
 * observations boxes plus the school and moderator ids held by the session, sends it through the
 * email service, and closes with a true dialog result.
 */
using Mes.Domain.Dto.Email;
using Mes.Domain.Dto.Escuelas;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;

using RestSharp;

using System.Windows;
using System.Windows.Controls;


namespace JalraTor.Modules.Main.Windows
{
    /// <summary>
    /// Interaction logic for EnviarEscuelaWindow.xaml
    /// </summary>
    public partial class EnviarEscuelaWindow : Window
    {
        private readonly DesktopSession session;
        private readonly IRequestor requestor;
        private readonly IEmailService service;

        private Mes.Domain.Dto.Notificaciones.NotificacionesOutput notificacion;
        public Mes.Domain.Dto.Notificaciones.NotificacionesOutput Notificacion
        {
            get { return notificacion; }
            set { notificacion = value; }
        }

        private EscuelasOutPut escuela;
        public EscuelasOutPut Escuela
        {
            get { return escuela; }
            set { escuela = value; }
        }



        public EnviarEscuelaWindow(DesktopSession session, IRequestor requestor, IEmailService service)
        {
            InitializeComponent();
            this.session = session;
            this.requestor = requestor;
            this.service = service;
        }
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The school is looked up by the session's school id and kept in Escuela. The send
            // step takes its ids from the session, not from this record.
            Escuela = await requestor.SendRequest<EscuelasOutPut>(Method.Get, $"api/Escuelas/{session.EscuelaId}");
        }
        public async void btn_GuardarCambios_Click(object sender, RoutedEventArgs e)
        {
            EnviarEmailDto email = new EnviarEmailDto
            {
                Subject = bx_Asunto.Text,
                Text = bx_observaciones.Text,
                EscuelaId = session.EscuelaId,
                AgregadoPor = session.ModeradorId,
            };
            // DialogResult is set only after the send has been awaited, so the caller's ShowDialog
            // returns true only once the email call has finished without throwing.
            await service.SendEmailEscuela(email);
            MessageBox.Show("La notificación se envio con exito");
            DialogResult = true;
        }
    }
}
