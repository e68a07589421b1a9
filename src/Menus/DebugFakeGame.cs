using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class DebugFakeGame : Manager.GameSceneBase
    {
        public GameObject   _defaultButton;
        public int          FakeScoreWin = 10000;
        public int          FakeScoreLose = 2000;

        private void Start() 
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_defaultButton);
        }

        private void Update()
        {
        }

        public void OnClickWin()
        {
            List<CaptureRecord>   captures   = new List<CaptureRecord>();
            List<ComedyBillable>  bills      = new List<ComedyBillable>();
            List<RecoveredItem>   items      = new List<RecoveredItem>();
            // The win path reports a completed job with FakeScoreWin and registers a pass in the
            // Office environment.
            GameOverResults       results    = new GameOverResults(GameOverResults.Overall.COMPLETE, FakeScoreWin, captures, bills, items, 5, 5000, 1000, 2000, 0, 220f, 50);

            SharedState.SubmitResults(results);
            StatManager.Instance.RegisterJobPassed(60f, JobEnvironment.Office);

            CommonProceed();

        }

        public void OnClickLose()
        {
            List<CaptureRecord>   captures   = new List<CaptureRecord>();
            List<ComedyBillable>  bills      = new List<ComedyBillable>();
            List<RecoveredItem>   items      = new List<RecoveredItem>();
            // The lose path reports a death with FakeScoreLose and registers a failed job.
            GameOverResults       results    = new GameOverResults(GameOverResults.Overall.DIED, FakeScoreLose, captures, bills, items, 3, 3000, 0, 0, 0, 200f, 0);

            SharedState.SubmitResults(results);
            StatManager.Instance.RegisterJobFailed(60f);

            CommonProceed();
        }

        private void CommonProceed()
        {
            GameManager.ChangeScene(Manager.Scenes.JobResults);
        }
    }
}
