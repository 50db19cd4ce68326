/*
 * A Prism view-model base whose Title setter raises change notification through SetProperty.
 */
using Prism.Mvvm;

namespace JalraTor.Core.Mvvm
{
    public class ViewModelBase : BindableBase
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}
