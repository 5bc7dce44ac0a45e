using Prism.Mvvm;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// A row of the device controls list: its name, its current value, and the page it opens
    /// (none when blank). The value is updated in place while the page is shown.
    /// </summary>
    public class ControlItem : BindableBase
    {
        public string Name { get; set; }

        string detail;
        public string Detail
        {
            get => detail;
            set => SetProperty(ref detail, value);
        }

        public string Link { get; set; }
    }
}
