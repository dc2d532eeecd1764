/*
 * Holds one filled report for display: its id, name, creation time, creator and three flags, with
 * change notification through BindableBase. Setting Changed to a new value recolours the entry
 * through UpdateColor; the other flags and Color only raise notifications.
 */
namespace MOT.ViewModel.Report
{
    using System;
    using EvviRel.AppBase.Model;

    public class FilledReport : BindableBase
    {
        private bool _DocumentAvailable;

        private bool _Changed;

        private bool _StoredOnServer;

        private string _Color = "#FFFFFF";


        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime? CreationTimeStamp { get; set; }

        public bool DocumentAvailable {
            get => this._DocumentAvailable;
            set => this.SetProperty(ref this._DocumentAvailable, value);
        }

        public bool Changed {
            get => this._Changed;
            set
            {
                if (this.SetProperty(ref this._Changed, value))
                {
                    this.UpdateColor();
                }
            }
        }

        public bool StoredOnServer {
            get => this._StoredOnServer;
            set => this.SetProperty(ref this._StoredOnServer, value);
        }

        public string Color {
            get => this._Color;
            set => this.SetProperty(ref this._Color, value);
        }


        /// <summary>
        /// Yellow ("#ffff00") while Changed is true, otherwise white; a repeated Changed value
        /// never reaches here.
        /// </summary>
        public void UpdateColor()
        {
            var color = "#FFFFFF";
            if (this.Changed)
            {
                color = "#ffff00";
            }

            this.Color = color;
        }

        public string CreatedUser { get; set; }
    }
}
