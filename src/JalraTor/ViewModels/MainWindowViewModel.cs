/*
 * View model for the main window. It holds a bindable title and the visibility of a progress card.
 * Other code shows the card by publishing RequestProgressBarEvent with true and hides it with
 * false.
 */
using JalraTor.Core.Objects;
using Prism.Mvvm;
using Prism.Events;
using Prism.Regions;
using System.Windows;

namespace JalraTor.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private string _title = "Prism Application";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the card takes no layout space until it is requested.
        /// </summary>
        private Visibility progressCard = Visibility.Collapsed;
        public Visibility ProgressCard
        {
            get { return progressCard; }
            set {SetProperty(ref progressCard, value); }
        }


        public MainWindowViewModel(IEventAggregator eventAggregator) 
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.GetEvent<RequestProgressBarEvent>().Subscribe(HandleProgressBarReq);
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only on a real change, so repeated identical requests
        /// do not notify the view.
        /// </summary>
        private void HandleProgressBarReq(bool show)
        {
            if (show)
            {
                ProgressCard = Visibility.Visible;
            }else
            {
                ProgressCard= Visibility.Collapsed; 
            }
        }

    }
}
