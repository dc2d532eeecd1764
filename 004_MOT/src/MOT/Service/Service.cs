/*
 * A bindable service line whose Quantity counts minutes, exposed for editing as Hours and Minutes
 * strings. Edits through those strings go through UpdateQuantity. When UpdateService is set,
 * UpdateQuantity treats that other Service as a pool: minutes added here are taken from it, and
 * minutes removed are given back.
 */
namespace MOT.Service;

using MOT.Storage.OM;
using EvviRel.AppBase.Model;
using Newtonsoft.Json;

public class Service : BindableBase
{
    [JsonIgnore]
    public Service UpdateService { get; set; }
    public ServiceMaster ServiceMaster { get; set; }

    private int _quantity = 0;
    /// <summary>
    /// Also raises Hours and Minutes change notices, since both are computed from this value.
    /// </summary>
    public int Quantity
    {
        get => _quantity;
        set
        {
            SetProperty(ref _quantity, value);
            OnPropertyChanged("Hours");
            OnPropertyChanged("Minutes");
        }
    }
    /// <summary>
    /// Negative input is clamped to 0. Example: with a pool of 30 and 20 here, a new value of 80
    /// gives a change of 60, more than the pool holds, so the pool gets the 20 back (50) and this
    /// drops to 0. Setting _quantity to -1 first makes the assignment of 0 a real change.
    /// </summary>
    private void UpdateQuantity(int value)
    {
        if (value < 0)
        {
            value = 0;
            OnPropertyChanged("Hours");
            OnPropertyChanged("Minutes");
        }

        if (UpdateService != null)
        {
            var change = value - _quantity;

            if (change == 0)
            {
                return;
            }
            if (UpdateService.Quantity - change >= 0)
            {
                UpdateService.Quantity = UpdateService.Quantity - change;
                Quantity = value;
            }
            else
            {
                UpdateService.Quantity = UpdateService.Quantity + Quantity;
                _quantity = -1;
                OnPropertyChanged("Hours");
                OnPropertyChanged("Minutes");
                Quantity = 0;
                OnPropertyChanged("Hours");
                OnPropertyChanged("Minutes");
            } 
        }
        else
        {
            Quantity = value;
        }
    }

    public string Hours
    {
        get
        {
            return (Quantity / 60).ToString();
        }
        set
        {
            int temp;
            int.TryParse(value, out temp);
            UpdateQuantity( temp * 60 + int.Parse(Minutes));
        }
    }

    public string Minutes
    {
        get
        {
            return (Quantity % 60).ToString();
        }
        set
        {
            int temp;
            int.TryParse(value, out temp);
            UpdateQuantity(int.Parse(Hours) * 60 +temp);
        }
    }
}
