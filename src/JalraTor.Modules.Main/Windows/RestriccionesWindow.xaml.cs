/*
 * Modal editor for the restriction flag and observations of one student–tutor link. On load, it
 * fetches the link by tutor and student id, shows both names, maps the boolean Restricciones onto
 * the "SI"/"NO" combo and fills the observations. On save, it maps the selection back to a boolean
 * and sends a PUT with the link id and the session's moderator id. It then closes with a true
 * dialog result.
 */
using Mes.Domain.Dto.AlumnoTutor;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;

using RestSharp;

using System;
using System.Collections.Generic;
using System.Windows;

namespace JalraTor.Modules.Main.Windows
{
    /// <summary>
    /// Interaction logic for RestriccionesWindow.xaml
    /// </summary>
    public partial class RestriccionesWindow : Window
    {
        private readonly IRequestor requestor;
        private readonly DesktopSession session;
        private int alumnoId;
        private int tutorId;
        private AlumnoTutorOutput alumnoTutor;
        /// <summary>
        /// Index 0 stands for true and index 1 for false, and the save step compares against the
        /// literal "SI", so these strings must stay in step.
        /// </summary>
        private List<string> comboOptions = new List<string> { "SI", "NO" };
        public RestriccionesWindow(IRequestor requestor, DesktopSession session, int alumnoId, int tutorId)
        {
            this.requestor = requestor;
            this.session = session;
            this.alumnoId = alumnoId;
            this.tutorId = tutorId;
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            combo_tieneRes.ItemsSource = comboOptions;
            // The route takes the tutor id first, then the student id. alumnoTutor must finish
            // loading before save, because save reads its Id.
            alumnoTutor = await requestor.SendRequest<AlumnoTutorOutput>(Method.Get, $"api/AlumnosTutores/{tutorId}/{alumnoId}");
            lbl_Alumno.Content = alumnoTutor.Alumno.Nombre + " " + alumnoTutor.Alumno.Apellidos;
            lbl_tutor.Content = alumnoTutor.Tutor.Nombre + " " + alumnoTutor.Tutor.Apellido;

            // For example, Restricciones true selects "SI" and false selects "NO".
            combo_tieneRes.SelectedItem = alumnoTutor.Restricciones ? comboOptions[0] : comboOptions[1];
            bx_observaciones.Text = alumnoTutor.Observaciones;
        }
        private async void btn_GuardarCambios_Click(object sender, RoutedEventArgs e)
        {
            // Any selection other than "SI" is saved as false.
            RestriccionesAlumnoTutor alumnoTutorDto = new RestriccionesAlumnoTutor
            {
                Id = alumnoTutor.Id,
                Restricciones = combo_tieneRes.SelectedItem.ToString() == "SI",
                Observaciones = bx_observaciones.Text,
                ModificadoPor = session.ModeradorId,

            };
            await requestor.SendRequest<AlumnoTutorOutput>(Method.Put, $"api/AlumnosTutores", alumnoTutorDto);
            MessageBox.Show("Los cambios se guardaron con exito");
            DialogResult = true;
        }
    }
}
