/*
 * Stadium sub-state that takes the background image from its push arguments and resolves the
 * resources manager its behaviour uses to load stadium prefabs.
 */
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public class InformationStadiumState : CricketSubstate<InformationStadiumBehaviour>
    {
        public UnityEngine.GameObject BackgroundImage { get; private set; }
        public IResourcesManager ResourcesManager { get; private set; }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // If several GameObjects are passed the last one wins; with none BackgroundImage stays
            // unchanged.
            foreach (var arg in args)
            {
                if (arg is UnityEngine.GameObject)
                {
                    BackgroundImage = (UnityEngine.GameObject)arg;
                }
            }

            ResourcesManager = ResolveDependency<IResourcesManager>();
        }
    }
}
