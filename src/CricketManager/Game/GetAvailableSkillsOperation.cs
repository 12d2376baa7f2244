/*
 * Fetches the available skills through the Training section as a coroutine that the batch refresh
 * can start and poll. Both callbacks mark completion, only the success path sets IsSuccessfull,
 * and the returned data is not kept here.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetAvailableSkillsOperation : UserDataOperation
    {
        public GetAvailableSkillsOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Training.GetAvailableSkills(this.OnDataUpdated, this.OnRequestFailed);

            // Yields each frame until one of the callbacks finishes the request.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(AvailableSkills userInfo)
        {
            this.IsCompleted = true;
            this.IsSuccessfull = true;
        }

        private void OnRequestFailed(RequestErrorData errorData)
        {
            this.IsCompleted = true;
            this.IsSuccessfull = false;
        }
    }
}
