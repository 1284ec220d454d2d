/*
 * Collects one entry per sales tax rate, each holding a percentage, a value and a price, and looks
 * entries up by that percentage. The decimal indexer never returns null: an unknown rate gives a
 * new zeroed entry that is not added to the list, so changes made to it do not reach the
 * collection. Dispose only sets a flag.
 */
using System;

using System.Collections.ObjectModel;

using System.ComponentModel;



namespace Beldelin.PromotionalOffice.Library.Models

{

    [ListBindable(BindableSupport.Yes)]

    public class SaleTaxValueList : Collection<SaleTaxValue>, IDisposable

    {

        private bool disposed;



        /// <summary>
        /// Uses exact decimal equality, so 19 and 19.00 both match an entry with a percentage of
        /// 19.
        /// </summary>
        public new bool Contains(decimal percent)

        {

            foreach (SaleTaxValue saleTax in this)

            {

                if (saleTax.Percentage == percent)

                {

                    return true;

                }

            }

            return false;

        }



        private SaleTaxValue GetSaleTax(decimal percentage)

        {

            foreach (SaleTaxValue value in this)

            {

                if (percentage == value.Percentage)

                {

                    return value;

                }

            }

            // The returned entry is not added, so Contains stays false for this rate afterwards.
            return new SaleTaxValue(percentage);

        }



        /// <summary>
        /// Duplicates are not checked; if two entries share a percentage, the indexer and Contains
        /// find the first one.
        /// </summary>
        public void Add(decimal percent, decimal x, decimal price)

        {

            Add(new SaleTaxValue(percent, x, price));

        }



        public SaleTaxValue this[decimal percent]

        {

            get { return GetSaleTax(percent); }

        }



        #region Dispose

        /// <summary>

        /// Methode aus IDisposable implementiert, um eine nachvollziehbare Dispose-Methode anzubieten.

        /// </summary>

        public void Dispose()

        {

            Dispose(true);

            GC.SuppressFinalize(this);

        }



        /// <summary>

        /// Bereinigt alle von der Klasse verwalteten Ressourcen

        /// <param name="disposing">Ressourcen werden bereinigt, wenn disposing gesetzt ist. </param>

        /// </summary>

        private void Dispose(bool disposing)

        {

            // Überprüfung, ob disposed bereits gesetzt wurde

            if (!disposed)

            {

            }

            // Nothing is released here; the only effect is setting the flag.
            disposed = true;

        }

        #endregion Dispose

    }



    [Bindable(BindableSupport.Yes)]

    public class SaleTaxValue

    {

        /// <summary>
        /// Read-only because it is the lookup key for the list, so it cannot change after
        /// construction.
        /// </summary>
        private readonly decimal percentage;

        private decimal price;

        private decimal value;



        public SaleTaxValue(decimal percent, decimal value, decimal price)

        {

            percentage = percent;

            this.price = price;

            Value = value;

        }



        public SaleTaxValue(decimal percentage)

        {

            this.percentage = percentage;

            Value = 0M;

            price = 0M;

        }



        [Bindable(BindableSupport.Yes)]

        public decimal Percentage

        {

            get { return percentage; }

        }



        [Bindable(BindableSupport.Yes)]

        public decimal Value

        {

            get { return value; }

            set { this.value = value; }

        }



        [Bindable(BindableSupport.Yes)]

        public decimal Price

        {

            get { return price; }

            set { price = value; }

        }

    }

}
