/*
 * Serialises line writes to a file through one background thread per writer, so callers only
 * enqueue and return. FastFileWriterSteps keeps one FastFileWriter per file name in a shared
 * dictionary. Callers queue operations, and the writer's thread dequeues and runs them in order,
 * flagging each as complete. The file stays open until a close operation runs, after which the
 * thread exits and Close removes the registry entry.
 */
using TorveNor;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
  [AutoRegisterMethodsOnClass(true, "Integration", "File", "Fast Writer")]
  public class FastFileWriterSteps
  {
    /// <summary>
    /// Makes the lookup and creation in OpenFastFileWriter one step, so two callers cannot each
    /// create a writer for the same name.
    /// </summary>
    static object lockRoot = new object();

    internal static ConcurrentDictionary<string, FastFileWriter> writers = new ConcurrentDictionary<string, FastFileWriter>();

    /// <summary>
    /// An existing writer is returned as is and deleteIfExists is ignored; lookup is by the exact
    /// name string, so differently spelled paths to one file get separate writers.
    /// </summary>
    public FastFileWriter OpenFastFileWriter(string fileName, bool deleteIfExists = false)
    {
      lock (lockRoot)
      {
        FastFileWriter result = null;
        if (writers.TryGetValue(fileName, out result))
          return result;
        result = new FastFileWriter(fileName, deleteIfExists);
        writers[fileName] = result;
        return result;
      }
    }

    public void WriteLine([PropertyClassification("Fast File Writer", 0)] FastFileWriter cw,
      [PropertyClassification("Text", 1)] string s)
    {
      cw.WriteLine(s);
    }

    public void Close([PropertyClassification("Fast File Writer", 0)] FastFileWriter cw)
    {
      cw.Close();
    }
  }

  [DataContract]
  public class FastFileWriter
  {
    /// <summary>
    /// ThreadStatic gives each thread its own copy, true only on threads that have entered
    /// ProcessOperations.
    /// </summary>
    [ThreadStatic]
    private static bool processingThread = false;

    private string fileName;

    private FileStream file;

    /// <summary>
    /// Starts signalled, so the first wait returns at once; each enqueue sets it again to wake the
    /// thread.
    /// </summary>
    private AutoResetEvent ev = new AutoResetEvent(true);

    private ConcurrentQueue<IFastFileWriterOperation> operations = new ConcurrentQueue<IFastFileWriterOperation>();

    private Log log = new Log("Clever Writer");

    public FastFileWriter(string fileName, bool deleteIfExists)
    {
      this.fileName = fileName;
      if (deleteIfExists)
      {
        if (File.Exists(fileName))
          File.Delete(fileName);
      }

      // OpenWrite does not truncate, so existing content is kept and the position moves to the end
      // to append.
      file = File.OpenWrite(fileName);
      if (file.Length != 0)
        file.Position = file.Length;

      // A background thread does not keep the process alive if the writer is never closed.
      var thread = new Thread(ProcessOperations);
      thread.IsBackground = true;
      thread.Start();
    }

    public void WriteLine(string s)
    {
      // Checked on the caller's thread; the write runs later, so errors from it go to the
      // operation's Exception and the log, not to the caller.
      if (file == null)
        throw new Exception("cannot write to closed file");
      RequestOperationAsync(new WriteStringOperation(s));
    }

    /// <summary>
    /// The writer is removed from the registry once the file is closed, so the next open creates a
    /// new writer. The close runs after any writes queued before it.
    /// </summary>
    public void Close()
    {
      IFastFileWriterOperation op = new CloseOperation();
      RequestOperationAsync(op);
      // IsComplete is set in a finally on the processing thread, so the spin ends even if the
      // close throws.
      SpinWait.SpinUntil(() => op.IsComplete || file == null);
      FastFileWriter tmp = null;
      FastFileWriterSteps.writers.TryRemove(fileName, out tmp);
    }

    internal void WriteLineInternal(string s)
    {
      if (!processingThread)
        throw new Exception("Must be called from processing thread");
      // Each line is written as UTF-8 followed by Environment.NewLine.
      var bytes = Encoding.UTF8.GetBytes(s + Environment.NewLine);
      file.Write(bytes, 0, bytes.Length);
    }

    internal void CloseInternal()
    {
      if (!processingThread)
        throw new Exception("Must be called from processing thread");
      // Clearing file is what ends the processing loop and makes WriteLine and Close treat the
      // writer as closed.
      file.Close();
      file = null;
    }

    private void ProcessOperations()
    {
      processingThread = true;
      while (true)
      {
        try
        {
          // The 5-second timeout bounds the wait even if a signal is missed; the loop then checks
          // the queue again.
          if (operations.Count == 0)
          {
            ev.WaitOne(TimeSpan.FromSeconds(5));
          }
          if (file == null)
            return;
          IFastFileWriterOperation op = null;
          while (operations.TryDequeue(out op))
          {
            try
            {
              try
              {
                op.DoIt(this);
              }
              catch (Exception ex)
              {
                // Errors are logged only when the operation is not marked as waiting; either way
                // the exception is stored on it.
                if (!op.IsWaiting)
                {
                  log.Error(ex, "Error in data storage: " + op.ToString());
                }
                op.Exception = ex;
              }
            }
            finally
            {
              op.IsComplete = true;
            }
          }
          // Rechecked after draining so the thread ends right after a close instead of waiting for
          // the next signal.
          if (file == null)
            return;
        }
        catch (Exception ex)
        {
          log.Error(ex);
        }
      }
    }

    public void RequestOperationAsync(IFastFileWriterOperation op)
    {
      // A close requested on the processing thread would spin waiting for work only that same
      // thread can do.
      if (processingThread)
        throw new Exception("Cannot call queue events while on processing thread");
      operations.Enqueue(op);
      ev.Set();
    }
  }
  /// <summary>
  /// Queued by WriteLine; DoIt runs on the writer's thread and appends the value as one line.
  /// </summary>
  public class WriteStringOperation : IFastFileWriterOperation
  {
    private string value;

    public WriteStringOperation(string value)
    {
      this.value = value;
    }

    public bool IsWaiting { get; set; }
    public Exception Exception { get; set; }
    public bool IsComplete { get; set; }

    public void DoIt(FastFileWriter cw)
    {
      cw.WriteLineInternal(value);
    }
  }
}
