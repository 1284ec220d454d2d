/*
 * Keeps a phone number as three bindable string parts and joins them into one international form.
 * Each setter stores its value, then notifies listeners. The combined property has no backing
 * field and is rebuilt on every read.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#endregion

namespace Beldelin.Library.VisualElements.DialogControls
{
    public class PhoneNumberClass : INotifyPropertyChanged
    {
        #region Properties

        private string lkz;
        public string LKZ
        {
            get { return lkz; }
            set
            {
                lkz = value;
                OnPropertyChanged();
            }
        }

        private string areaCode;
        public string AreaCode
        {
            get { return areaCode; }
            set
            {
                areaCode = value;
                OnPropertyChanged();
            }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built from the fields on each read. For example, "49", "30" and "123456" give
        /// "+49-30-123456"; null parts give empty segments, so all-null gives "+--".
        /// </summary>
        public string InternationPhoneNumber
        {
            get
            {
                String pNumber = string.Empty;

                pNumber += "+" + lkz;
                pNumber += "-" + areaCode;
                pNumber += "-" + phoneNumber;
                return pNumber;
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter raises a change for all properties, so the combined number is refreshed
        /// as well.
        /// </summary>
        private void OnPropertyChanged()
        {
            // Copying to a local means the null check and the call see the same delegate, even if
            // a listener unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(string.Empty));
        }

        #endregion
    }
}
