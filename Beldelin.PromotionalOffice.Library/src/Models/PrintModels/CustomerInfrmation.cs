/*
 * Data classes for the customer info report: a CustomerInfoReport holds a CustomerInfoList of
 * CustomerInfo entries, each with a ProductGroupInfoList of named group totals. Both lists find
 * entries by a linear scan over a string key, the debitor number for customers and the name for
 * groups, and return the first match or null. Append merges a list produced by one query batch
 * into the report, copying entries and summing Preis where the customer and group already exist.
 */
using System;
using System.Collections.ObjectModel;
using Csla;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Module.Report;

namespace Beldelin.PromotionalOffice.Library.Models.PrintModels
{
    [Serializable]
    public class ProductGroupInfoList : Collection<ProductGroupInfo>
    {
        /// <summary>
        /// Compares with ==, so a null groupName matches an entry whose Name is null.
        /// </summary>
        public bool Contains(string groupName)
        {
            foreach (var productInfo in this)
            {
                if (productInfo.Name == groupName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry with that name, or null when none matches; the callers shown
        /// check Contains first.
        /// </summary>
        public ProductGroupInfo this[string GruppenName]
        {
            get
            {
                foreach (var list in Items)
                {
                    if (list.Name.Equals(GruppenName))
                        return list;
                }
                return null;
            }
        }
	}

	[Serializable]
	public class ProductGroupInfo
	{
		#region Fields

		private decimal preis;
		private string number;
		private string name;

		#endregion

		#region Constructors

		public ProductGroupInfo()
		{
		}

		public ProductGroupInfo(string groupName)
		{
			this.Name = groupName;
		}

		#endregion

		#region Properties

		public decimal Preis
		{
			get
			{
				return this.preis;
			}

			set
			{
				this.preis = value;
			}
		}

		public string Number
		{
			get
			{
				return this.number;
			}

			set
			{
				this.number = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
			}
		}

		#endregion
	}

	[Serializable]
	public class CustomerInfo
	{
		#region Fields

		private ProductGroupInfoList productionGroupInfoList;
		private string debiteurNumber;
		private string name;

		#endregion

		#region Constructors

		public CustomerInfo()
		{
			this.productionGroupInfoList = new ProductGroupInfoList();
		}

		public CustomerInfo(string debiteurNumber, string name)
			: this()
		{
			// A null or empty debitor number is rejected, since both lookups and the merge in
			// Append key customers by it.
			if (String.IsNullOrEmpty(debiteurNumber))
			{
				throw new ArgumentNullException("debiteurNumber");
			}

			this.DebiteurNumber = debiteurNumber;
			this.Name = name;
		}

		#endregion

		#region Properties

		public string DebiteurNumber
		{
			get
			{
				return this.debiteurNumber;
			}

			set
			{
				this.debiteurNumber = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Read-only; the list is created by the parameterless constructor, which both constructors
		/// run, and callers add groups to it in place.
		/// </summary>
		public ProductGroupInfoList ProductionGroupInfoList
		{
			get
			{
				return this.productionGroupInfoList;
			}
		}

		#endregion
	}

	[Serializable]
	public class CustomerInfoList : Collection<CustomerInfo>
	{
		#region Properties

		/// <summary>
		/// Scans in insertion order; the first customer with an equal debitor number wins, and null
		/// is returned if none matches.
		/// </summary>
		public CustomerInfo this[string debiteurNumber]
		{
			get
			{
				foreach (CustomerInfo customerInfo in this.Items)
				{
					if (customerInfo.DebiteurNumber.Equals(debiteurNumber))
					{
						return customerInfo;
					}
				}

				//return null when not found
				return null;
			}
		}

		#endregion

		public bool Contains(string debiteurNumber)
		{
			foreach (CustomerInfo customerInfo in this.Items)
			{
				if (customerInfo.DebiteurNumber.Equals(debiteurNumber))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Collection of all desired infos for all companies.
	/// This collection should contain only the objects which are used for puttin the data into an report, nothing more.
	/// </summary>
	[Serializable]
	[ReportType(ReportType.CustomerInfoList)]
	public class CustomerInfoReport
	{
		#region Fields

		private readonly CustomerInfoList customerInfos = new CustomerInfoList();

		#endregion

		#region Properties

		public CustomerInfoList CustomerInfos
		{
			get
			{
				return this.customerInfos;
			}
		}

		#endregion

        /// <summary>
        /// Entries are copied into new objects, so the report does not share the ones held by the
        /// batch list. If one batch gives customer 100 a group "A" of 10 and a later batch gives
        /// the same customer "A" with 5, the report ends with one "A" of 15 whose Number comes from
        /// the first batch.
        /// </summary>
        public void Append(CustomerInfoList newCustomerInfoList)
        {
            foreach (var customerInfo in newCustomerInfoList)
            {
                CustomerInfo ci;
                if (!customerInfos.Contains(customerInfo.DebiteurNumber))
                {
                    ci = new CustomerInfo(customerInfo.DebiteurNumber, customerInfo.Name);
                    this.customerInfos.Add(ci);
                }
                else
                {
                    ci = customerInfos[customerInfo.DebiteurNumber];
                }
        
                foreach (var productionGroupInfo in customerInfo.ProductionGroupInfoList)
                {
                    ProductGroupInfo pci;
                    if (!ci.ProductionGroupInfoList.Contains(productionGroupInfo.Name))
                    {
                        pci = new ProductGroupInfo(productionGroupInfo.Name);
                        pci.Name = productionGroupInfo.Name;
                        pci.Number = productionGroupInfo.Number;
                        pci.Preis = productionGroupInfo.Preis;
                        ci.ProductionGroupInfoList.Add(pci);
                    }
                    else
                    {
                        ci.ProductionGroupInfoList[productionGroupInfo.Name].Preis += productionGroupInfo.Preis;
                    }
                }
            }
        }
	}
}
