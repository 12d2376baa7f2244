/*
 * Team implements ITeam with a name, a player list and a trainer, and Trainer is an empty class;
 * Players is null until it is assigned.
 */
namespace CricketManager.Game
{
    using System.Collections.Generic;

    public class Team : ITeam
    {
        public string Name { get; set; }

        public List<Player> Players { get; set; }

        public Trainer TeamTrainer { get; set; }
    }

    public class Trainer
    {
        
    }
}
