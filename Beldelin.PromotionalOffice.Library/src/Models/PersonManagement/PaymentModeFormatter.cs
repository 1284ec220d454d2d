/*
 * Builds a short display text for payment terms: the number of days, then either the translated
 * "Netto" when there is no discount or the discount percentage followed by the translated
 * "Skonto". The two object overloads cast target and discount to int and delegate to the integer
 * overload. The IPaymentMode overload first loads the full PaymentModeEdit by id. The translator
 * is injected through Unity and checked for null once in the constructor.
 */
using Microsoft.Practices.Unity;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Security.Cryptography;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class PaymentModeFormatter
    {
        private readonly ITranslatorModule _translator;

        public PaymentModeFormatter([Dependency] ITranslatorModule translator)
        {
            Guard.IsNotNull(translator, nameof(translator));
            _translator = translator;
        }

        public string FormatShow(IPaymentModeDetail paymentMode)
        {
            Guard.IsNotNull(paymentMode, nameof(paymentMode));
            
            // The int casts mean only whole values reach the formatted text.
            return FormatShow((int)paymentMode.PaymentTarget, (int)paymentMode.Skonto);
        }

        public string FormatShow(IPaymentMode paymentMode)
        {
            Guard.IsNotNull(paymentMode, nameof(paymentMode));
            // Loads the payment mode from the data layer on every call, because IPaymentMode alone
            // does not carry the target and discount.
            var editPaymentMode = PaymentModeEdit.GetById(paymentMode);
            return FormatShow((int)editPaymentMode.PaymentTarget, (int)editPaymentMode.Skonto);
        }

        /// <summary>
        /// Example: (30, 0) gives "30 " + Tage + " " + Netto, and (14, 2) gives "14 " + Tage + " 2%
        /// " + Skonto, with each word looked up through the translator.
        /// </summary>
        public string FormatShow(int paymentTarget, int skonto)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("{0} {1} ", paymentTarget, _translator.GetLanguageString("Tage"));
            // Only exactly zero counts as net; any other value, including a negative one, is shown
            // as a percentage.
            if (skonto == 0)
            {
                stringBuilder.AppendFormat("{0}", _translator.GetLanguageString("Netto"));
            }
            else
            {
                stringBuilder.AppendFormat("{0}% {1}", skonto, _translator.GetLanguageString("Skonto"));
            }

            return stringBuilder.ToString();
        }
    }
}
