/*
 * Serializable record that the Unity inspector fills with a player's id, scene object, navigation
 * agent, animator and role. From code, the id and the role are read-only, because only their
 * private serialized fields hold them. The object, the agent and the animator can be replaced at
 * runtime through setters.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.AI;

    [System.Serializable]
    public class PlayerModelComponentsInfo
    {
        [SerializeField]
        private int _playerId;

        [SerializeField]
        private GameObject _cricketPlayer;

        [SerializeField]
        private NavMeshAgent _playerAgent;

        [SerializeField]
        private Animator _playerAnimator;

        [SerializeField]
        private EPlayerType _playerType;

        public int PlayerId
        {
            get { return _playerId; }
        }

        public GameObject CricketPlayer
        {
            get { return _cricketPlayer; }
            set { _cricketPlayer = value; }
        }

        public NavMeshAgent PlayerAgent
        {
            get { return _playerAgent; }
            set { _playerAgent = value; }
        }

        public Animator PlayerAnimator
        {
            get { return _playerAnimator; }
            set { _playerAnimator = value; }
        }

        public EPlayerType PlayerType
        {
            get { return _playerType; }
        }
    }
}
