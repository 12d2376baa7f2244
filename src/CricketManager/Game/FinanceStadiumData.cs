/*
 * Holds a stadium's finance data: level, name, the current ticket price and its allowed range, fan
 * counts, the owner, and timestamps kept as strings. The full constructor maps its arguments onto
 * properties with different names, so argument order matters when calling it.
 */
namespace CricketManager.Game
{
    public class FinanceStadiumData
    {
        /// <summary>
        /// price goes to TicketPrice, maxFans to FansCount and currentFans to CurrentFansCount.
        /// Nothing checks that the price lies between the minimum and the maximum.
        /// </summary>
        public FinanceStadiumData(int id, int level, string name, int price, int maxFans, int currentFans, string updatedAt, string createdAt, int ownerId, int minimumTicketPrice, int maximumTicketPrice)
        {
            Id = id;
            Level = level;
            Name = name;
            TicketPrice = price;
            FansCount = maxFans;
            CurrentFansCount = currentFans;
            UpdatedAt = updatedAt;
            CreatedAt = createdAt;
            OwnerId = ownerId;
            MinTicketPrice = minimumTicketPrice;
            MaxTicketPrice = maximumTicketPrice;
        }

        public FinanceStadiumData()
        {
        }

        public int Id { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public int TicketPrice { get; set; }
        public int FansCount { get; set; }
        public int CurrentFansCount { get; set; }
        public string UpdatedAt { get; set; }
        public string CreatedAt { get; set; }
        public int OwnerId { get; set; }
        public int MinTicketPrice { get; set; }
        public int MaxTicketPrice { get; set; }
    }
}
