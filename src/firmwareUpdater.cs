using System.ComponentModel;

namespace MixConfigurator
{
    /// <summary>
    /// Downloads the newest firmwares. Only the completion is wired here: check() runs a worker
    /// that downloads nothing yet and then calls the handler (the download itself is issue 9).
    /// </summary>
    public class firmwareUpdater
    {
        BackgroundWorker worker = new BackgroundWorker();

        public firmwareUpdater(RunWorkerCompletedEventHandler onCompleted)
        {
            worker.RunWorkerCompleted += onCompleted;
        }

        public void check()
        {
            worker.RunWorkerAsync();
        }
    }
}
