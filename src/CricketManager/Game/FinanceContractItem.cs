/*
 * Represents a sponsor contract in the finance data, with its id, name, logo, description,
 * duration, expiry date and signed and locked flags. The full constructor copies each argument
 * into its property. The parameterless one leaves the strings null and the expiry at the default
 * DateTime.
 */
using System;

namespace CricketManager.Game
{
    public class FinanceContractItem : DataControllerItem
    {
        public FinanceContractItem(int id, string name, string logo, string description, float duration, DateTime expirationDate, bool isSigned, bool isLocked)
        {
            Id = id;
            Name = name;
            Logo = logo;
            Description = description;
            Duration = duration;
            ExpirationDate = expirationDate;
            IsSigned = isSigned;
            IsLocked = isLocked;
        }

        public FinanceContractItem()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Logo { get; set; }
        public string Description { get; set; }
        public float Duration { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool IsLocked { get; set; }
        public bool IsSigned { get; set; }
    }
}
