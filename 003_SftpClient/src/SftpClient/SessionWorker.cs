// The thread a session does its work on (RecordingSession.CurrentWorker, beside its ActiveThread
// and daemon-thread settings).
global using SessionWorker = System.Threading.Thread;
