/*
 * Supplies the tutorial behaviour with the gameplay service, resolved during dependency setup, and
 * with two avatar sprites read from the first two push arguments. A push argument that is not a
 * Sprite makes its cast throw.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public class TutorialScreenGameState : CricketSubstate<TutorialScreenGameBehaviour>
    {
        public IGamePlay GamePlay { get; private set; }

        public Sprite FirstAvatar { get; private set; }
       
        public Sprite SecondAvatar { get; private set; }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            GamePlay = ResolveDependency<IGamePlay>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            FirstAvatar = (Sprite)StateArguments[0];
            SecondAvatar = (Sprite)StateArguments[1];
        }
    }
}
