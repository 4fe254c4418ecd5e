/*
 * Holds one process-wide EventRecorder, created by the static constructor and replaceable through
 * the Recorder setter.
 */
namespace Pelvevel.InfoRetrieval
{
    public static class CVInfoRetrievalModule
    {
        static CVInfoRetrievalModule()
        {
            Recorder = new Pelvevel.InfoMgmt.EventRecorder();
        }

        public static Pelvevel.InfoMgmt.EventRecorder Recorder { get; set; }
    }
}
