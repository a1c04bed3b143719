/*
 * Records service calls into a replay folder and plays them back later through reflection. While
 * recording, static state holds the replay id, a step counter and the keys that later steps read;
 * StartRecord resets this state and CompleteRecord clears it. Playback loads the stored steps,
 * sorts them and runs them on a new background thread, with the recorded pauses, random pauses or
 * none. Each step puts values captured from earlier steps into its XML, rebuilds its arguments
 * with DataContractSerializer and invokes the named method on a new service instance. Parts of the
 * result are then kept in thread-static storage for later steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;

namespace TorveNor.ServiceLayer.Services.Replay
{
	/// <summary>
	/// Recording state is static, so every instance and thread shares it. Playback state is
	/// thread-static, so each playback thread sees only its own captured values and its own
	/// IsPlayingBack flag.
	/// </summary>
	[RegisterUser]
	[AutoRegisterService("Replay Service", typeof (IReplayService))]
	public class ReplayService : AuthenticatedService, IReplayService
	{
		/// <summary>
		/// StartLoadTest sets this during its five-second notice. Only CompleteRecord clears it, so
		/// it stays true through the recording itself.
		/// </summary>
		public static bool IsStartingRecording = false;
		public static bool IsRecording = false;
		public static DateTime WhenStartedRecording;
		public static string RecordingId;
		/// <summary>
		/// Next step number handed out by GetCurrentStepNumber; StartRecord resets it to 1.
		/// </summary>
		private static int currentStepNumber = 0;
		/// <summary>
		/// Thread-static, so it is true only on a thread that set it, which the playback threads
		/// do; calls made on that thread then route saved keys into its session values.
		/// </summary>
		[ThreadStatic]
		public static bool IsPlayingBack;
		/// <summary>
		/// Null until the first StartRecord, so KeyUsed must not run before a recording has
		/// started.
		/// </summary>
		public static UpdatableCache<List<string>> usedKeys;
		/// <summary>
		/// Per-thread map from ".[SESSIONKEY]-" plus role plus index to a saved primary key. It is
		/// created lazily on first use while recording.
		/// </summary>
		[ThreadStatic]
		public static Dictionary<string, string> AddedObjectsInCurrentCall;
		public static List<KeyValuePair<string, string>> PossibleKeys = new List<KeyValuePair<string, string>>();
		[ThreadStatic]
		private static int sessionRunningStepNumber;
		/// <summary>
		/// Values captured during playback. The key is "N" for a whole result, "N.path" for part of
		/// one, or "N.[SESSIONKEY]-roleI" for a key saved during step N.
		/// </summary>
		[ThreadStatic]
		private static SyncDictionary<string, object> sessionValues;
		/// <summary>
		/// Sentinel stored for a captured null and compared by reference, so a key that holds null
		/// can be told apart from a missing key.
		/// </summary>
		private static object NULL_VALUE = new object();
		[ThreadStatic]
		public static SyncDictionary<int, List<string>> keysToReplaceAtStep;
		[ThreadStatic]
		private static List<string> allUsedVariables;
		private static Log log = new Log("Replay Service");

		/// <summary>
		/// Returns a new instance on every access; since recording state is static, all instances
		/// act on the same recording.
		/// </summary>
		public static IReplayService Instance
		{
			get
			{
				return new ReplayService();
			}
		}

		/// <summary>
		/// A null role becomes "UNDEFINED". While recording, the key goes under the first free
		/// index for its role: two saves with role "Owner" give ".[SESSIONKEY]-Owner0" and
		/// ".[SESSIONKEY]-Owner1". While this thread is playing back, the key goes to the session
		/// values of the running step instead.
		/// </summary>
		public static void RegisterSavedObjectKey(string pkvalue,string roleName)
		{
			
			if (roleName == null)
			{
				roleName = "UNDEFINED";
			}
			if (IsRecording)
			{
				if (AddedObjectsInCurrentCall == null)
				{
					AddedObjectsInCurrentCall = new Dictionary<string, string>();
				}
				int x = 0;
				while (AddedObjectsInCurrentCall.ContainsKey(".[SESSIONKEY]-" + roleName + x.ToString()))
				{
					x++;
				}
				AddedObjectsInCurrentCall[".[SESSIONKEY]-" + roleName + x.ToString()] = pkvalue;
			}
			if (IsPlayingBack)
			{
				SetSessionPossibleValue(pkvalue,roleName);
			}

		}

		/// <summary>
		/// Null and empty values are ignored; duplicate pairs are kept, because the list is
		/// appended to without any check.
		/// </summary>
		public static void AddPossibleKey(string key,string value)
		{
			if (value != null)
			{
				if (value.Length != 0)
				{
					PossibleKeys.Add(new KeyValuePair<string, string>(key, value));
				}
			}
		}

		/// <summary>
		/// Keeps each step number once per key in usedKeys and stores a ReplayParameter in the
		/// current recording's folder on every call, even when the step was already listed. The
		/// entity name is the padded step plus the key: step 7 with key "3.Id" gives "0007: [Uses]
		/// 3.Id".
		/// </summary>
		public static void KeyUsed(int stepNumber, string key)
		{
			if (!usedKeys.ContainsKey(key))
			{
				usedKeys[key] = new List<string>();
			}
			if (!usedKeys[key].Contains(stepNumber.ToString()))
			{
				usedKeys[key].Add(stepNumber.ToString());
			}
			ReplayParameter parameter = new ReplayParameter();
			parameter.EntityFolderID = ReplayService.RecordingId;
			parameter.StepNumber = stepNumber;
			parameter.ParameterName = key;
			parameter.EntityName = PadStepNumber(parameter.StepNumber.ToString()) + ": [Uses] " + key;
			new DynamicORM().Store(parameter);
		}

		/// <summary>
		/// Left-pads with zeros to four characters so names sort by step in text order. "12"
		/// becomes "0012"; "12345" is returned unchanged.
		/// </summary>
		internal static string PadStepNumber(string stepNumber)
		{
			while (stepNumber.Length < 4)
			{
				stepNumber = "0" + stepNumber;
			}
			return stepNumber;
		}

		/// <summary>
		/// Post-increment returns the current number and then advances it, so after StartRecord the
		/// first call yields 1 and the next yields 2.
		/// </summary>
		public static int GetCurrentStepNumber()
		{
			return currentStepNumber++;
		}

		/// <summary>
		/// Ends any running recording first, so that recording's folder gets its change event. It
		/// then resets the step counter, the possible and used key stores and this thread's
		/// added-object map, and notifies clients watching the replay root and the new recording's
		/// folder.
		/// </summary>
		[LicenseLevelCheck(LicensingCore.LicenseActions.AdvancedSystemTools)]
		public void StartRecord(AbstractUserContext context, string replayId)
		{
			if (replayId == null || replayId.Length == 0)
			{
				throw new LoggedException("replay id cannot be null or empty");
			}
			if (IsRecording)
			{
				CompleteRecord(context);
			}
			IsRecording = true;
			RecordingId = replayId;
			WhenStartedRecording = DateUtilities.Now();
			ReplayService.currentStepNumber = 1;
			ReplayService.PossibleKeys = new List<KeyValuePair<string, string>>();
			ReplayService.usedKeys = new UpdatableCache<List<string>>();
			ReplayService.AddedObjectsInCurrentCall = null;
			ClientEventsService.SendEvent(Constants.REPLAY_FOLDER_ID, new FolderChangedMessage(Constants.REPLAY_FOLDER_ID));
			ClientEventsService.SendEvent(replayId, new FolderChangedMessage(replayId));
		}

		/// <summary>
		/// Clears both recording flags and notifies the replay root folder. The recording's own
		/// folder is notified only when an id is set, so a call with no recording running sends
		/// just the root event.
		/// </summary>
		public void CompleteRecord(AbstractUserContext context)
		{
			IsRecording = false;
			ReplayService.IsStartingRecording = false;
			ClientEventsService.SendEvent(Constants.REPLAY_FOLDER_ID, new FolderChangedMessage(Constants.REPLAY_FOLDER_ID));
			if (!string.IsNullOrEmpty(RecordingId))
			{
				ClientEventsService.SendEvent(RecordingId, new FolderChangedMessage(RecordingId));
			}
			
			RecordingId = null;
		}

		/// <summary>
		/// Takes the first free index for the role under the running step: two "Owner" saves at
		/// step 7 give "7.[SESSIONKEY]-Owner0" and "7.[SESSIONKEY]-Owner1". Needs sessionValues,
		/// which PlayBackStep creates on this thread before it invokes the recorded method.
		/// </summary>
		private static void SetSessionPossibleValue(string pkvalue,string roleName)
		{
			int i = 0;
			while (sessionValues.ContainsKey(sessionRunningStepNumber.ToString() + ".[SESSIONKEY]-" + roleName + i.ToString()))
			{
				i++;
			}
			sessionValues[sessionRunningStepNumber.ToString() + ".[SESSIONKEY]-" + roleName + i.ToString()] = pkvalue;
		}

		/// <summary>
		/// Returns the parameter names that this step produces: the step number itself for the
		/// whole result, or names that start with the number and a dot. For step 3, "3" and
		/// "3.Name" match but "31.Name" does not, because the prefix includes the dot.
		/// </summary>
		public static string[] ReadParamsAtStep(string replayId, int stepNumber)
		{
			EnsureSteps(replayId);
			List<string> result = new List<string>();
			foreach (var key in ReplayService.allUsedVariables)
			{
				if (key.Equals(stepNumber.ToString() ?? "") || key.StartsWith(stepNumber.ToString() + "."))
				{
					result.Add(key);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Loads every ReplayParameter in the replay folder and files its name under its step
		/// number and in the list of distinct names. Both stores must already exist on this thread;
		/// PlayBackStep creates them.
		/// </summary>
		private static void EnsureSteps(string replayId)
		{
			ReplayParameter[] pars = Folder.Folder.GetEntitiesInFolder<ReplayParameter>(replayId);
			foreach (ReplayParameter par in pars)
			{
				int stepNumber = par.StepNumber;
				if (!keysToReplaceAtStep.ContainsKey(stepNumber))
				{
					keysToReplaceAtStep[stepNumber] = new List<string>();
				}
				keysToReplaceAtStep[stepNumber].Add(par.ParameterName);
				if (!allUsedVariables.Contains(par.ParameterName))
				{
					allUsedVariables.Add(par.ParameterName);
				}
			}
		}

		/// <summary>
		/// A missing key throws LoggedException and the sentinel yields null. Any other value goes
		/// through ToString, so a whole result stored as an object comes back as its string form.
		/// </summary>
		public static string GetParmValue(string replayId, string name)
		{
			
			if (!sessionValues.ContainsKey(name))
			{
				throw new LoggedException("could not find key " + name);
			}
			if (sessionValues[name] == ReplayService.NULL_VALUE)
			{
				return null;
			}
			return sessionValues[name].ToString();
		}

		/// <summary>
		/// Returns the parameter names whose values this step consumes, or null when it has none.
		/// </summary>
		public static string[] GetReplaceValuesAtStep(string replayId, int stepNumber)
		{
			EnsureSteps(replayId);
			if (keysToReplaceAtStep.ContainsKey(stepNumber))
			{
				return keysToReplaceAtStep[stepNumber].ToArray();
			}
			return null;
		}

		/// <summary>
		/// Runs one recorded call and captures parts of its result for later steps.
		/// </summary>
		public void PlayBackStep(AbstractUserContext context, PlayBackStepInfo stepInfo)
		{
			// Profiler label. With break-up by step numbers, step 5 of OrderService.Save is "5
			// OrderService--Save"; otherwise it is " OrderService--Save", so every run of a method
			// shares one timer.
			string timerTag = (ReplayParameters.BreakUpByStepNumbers ? stepInfo.Number + " " : " ") + stepInfo.ServiceName + "--" + stepInfo.MethodName;

			using (ProfilerService.StartProfile(ProfilerType.Method, timerTag, null, 0))
			{
				// IsRecording is shared, so a recording started on any thread is ended here.
				if (ReplayService.IsRecording)
				{
					CompleteRecord(context);
				}

				string className = "[Not Read from XML]";
				string methodName = "[Not Read from XML]";
				DateTime calledOn = DateUtilities.Now();
				try
				{
					sessionRunningStepNumber = stepInfo.Number;
					// Thread-static stores start null on each new playback thread. They are
					// created on the first step and then keep the values captured by earlier steps
					// of the same playback.
					if (sessionValues == null)
					{
						sessionValues = new SyncDictionary<string, object>();
					}
					if (keysToReplaceAtStep == null)
					{
						keysToReplaceAtStep = new SyncDictionary<int, List<string>>();
					}
					if (allUsedVariables == null)
					{
						allUsedVariables = new List<string>();
					}

					string xmlToUse = stepInfo.Step.Instructions;


					// Replaces "[REPLACE:name]" tokens with values captured earlier, e.g.
					// "[REPLACE:3.Id]" with the value stored under "3.Id". A captured null leaves
					// the token in place. A name with no captured value makes GetParmValue throw,
					// which abandons the step.
					string[] replaceParams = ReplayService.GetReplaceValuesAtStep(stepInfo.Step.EntityFolderID, stepInfo.Number);
					if (replaceParams != null)
					{
						foreach (string replaceKey in replaceParams)
						{
							string value = ReplayService.GetParmValue(stepInfo.Step.EntityFolderID, replaceKey);
							if (value != null)
							{
								xmlToUse = xmlToUse.Replace("[REPLACE:" + replaceKey + "]", value);
							}
						}
					}


					
					// Whitespace nodes are skipped so the sibling and Read moves below land on
					// elements.
					XmlReader tempReader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(xmlToUse)),new XmlReaderSettings(){IgnoreWhitespace = true});

					if (!tempReader.ReadToFollowing("serviceCall"))
					{
						throw new LoggedException("could not find service class");
					}

					tempReader.MoveToAttribute("className");
					className = tempReader.Value;

					tempReader.MoveToAttribute("methodName");
					methodName = tempReader.Value;

					tempReader.MoveToAttribute("timeTaken");
					string time = tempReader.Value;

					Type type = TypeUtilities.FindTypeByFullName(className, true);

					var args = new ArrayList();
                    
					// Each param element becomes one argument, in document order; IsNull="true"
					// yields a null argument.
					while (tempReader.ReadToNextSibling("param"))
					{
						// Handle arg.
						if (tempReader.MoveToAttribute("IsNull") && tempReader.Value.Equals("true"))
						{
							args.Add(null);
						}
						else
						{
							Boolean makeUnique = false;

							if (tempReader.MoveToAttribute("MakeUnique") && tempReader.Value.Equals("true"))
							{
								makeUnique = true;
							}

							// ParamType holds the full type name used to build the serializer.
							tempReader.MoveToAttribute("ParamType");
							string paramType = tempReader.Value;

							// Stop reading the attributes
							while (tempReader.MoveToNextAttribute())
							{ 

							}

							// Moves off the attributes to the node holding the serialized value,
							// which ReadSubtree then hands to the serializer.
							tempReader.Read();
							DataContractSerializer serializer;
							object parm;
							serializer = new DataContractSerializer(TypeUtilities.FindTypeByFullName(paramType, true));
							var sub = tempReader.ReadSubtree();
							parm = serializer.ReadObject(sub);
							if (makeUnique)
							{
								// The handler registered for the object's runtime type makes it
								// unique, and its result replaces the argument.
								parm = ReplayObjectHandlerRegistration.Instance.GetObject(parm.GetType()).MakeUnique(parm);
							}
							// A recorded user context in the first position is swapped for this
							// playback's context, so the call runs under the playback user.
							if (parm is AbstractUserContext && args.Count == 0)
							{
								args.Add(context);
							}
							else
							{
								args.Add(parm);
							}
							tempReader.Read();
						}
					}
					MethodInfo method = null;
                    // GetMethod throws AmbiguousMatchException when public overloads share the
                    // name. The fallback picks the first overload with the same parameter count
                    // whose parameter types accept each non-null argument; a null argument matches
                    // any type. A zero-parameter overload matches only when there are no
                    // arguments. If nothing fits, the ambiguity is rethrown wrapped.
                    try { 

					    method = type.GetMethod(methodName);
                    }
                    catch(AmbiguousMatchException e)
                    {
                        foreach (var m in type.GetMethods())
                        {
                            if (m.Name.Equals(methodName))
                            {
                                if (m.GetParameters() == null || m.GetParameters().Length == 0)
                                {
                                    if (args.Count == 0)
                                    {
                                        method = m;
                                    }
                                }
                                else
                                {
                                    if (m.GetParameters().Length == args.Count)
                                    {
                                        int i = 0;
                                        bool match = true;
                                        
                                        foreach (var par in args)
                                        {
                                            if (par != null)
                                            {
                                                if (!m.GetParameters()[i].ParameterType.IsAssignableFrom(par.GetType()))
                                                {
                                                    match = false;
                                                }
                                            }
                                             
                                            i++;
                                            if (!match)
                                            {
                                                break;
                                            }
                                        }
                                        if (match)
                                        {
                                            method = m;
                                            break;
                                        }
                                    }
                                }
                             }
                        }
                        if(method == null)
                        {
                            throw new LoggedException("More than one method have the name " + methodName + " on class " + type.Name, e);
                        }
                    }

					// The type needs a public parameterless constructor; every step calls a fresh
					// instance.
					object instance = Activator.CreateInstance(type);

					calledOn = DateUtilities.Now();

					object result = method.Invoke(instance, args.ToArray());

					// Stores each value that later steps need from this step. Keys already present
					// are left alone, which keeps the session keys the invoked method registered
					// during the call. A key equal to the step number stores the whole result; a
					// null result, or a null part, stores the sentinel.
					string[] possibleData = ReplayService.ReadParamsAtStep(stepInfo.Step.EntityFolderID, stepInfo.Number);
					if (possibleData != null)
					{
						foreach (string dataThing in possibleData)
						{
							if (!sessionValues.ContainsKey(dataThing))
							{
								if (dataThing.Equals(stepInfo.Number.ToString() ?? ""))
								{
									if (result == null)
									{
										sessionValues[dataThing] = ReplayService.NULL_VALUE;
									}
									else
									{
										sessionValues[stepInfo.Number.ToString() ?? ""] = result;
									}
								}
								else
								{
									// Drops the step number and its dot: for step 4,
									// "4.Customer.Id" gives the path "Customer.Id", whose value is
									// stored as a string.
									string path = dataThing.Substring((stepInfo.Number.ToString()).Length + 1);
									
									if (result == null)
									{
										sessionValues[dataThing] = ReplayService.NULL_VALUE;
									}
									else
									{
										object resultObj = DataUtilities.GetValue(result, path, false, true);
										if (resultObj == null)
										{
											sessionValues[dataThing] = ReplayService.NULL_VALUE;
										}
										else
										{
											sessionValues[dataThing] = resultObj.ToString();
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Failures inside the try stop here as warnings, so the playback loops go on
					// to the next step instead of breaking.
					log.Warn(ex, "Error at step " + stepInfo.Number + " on replay named ");
				}
			}
		}

		/// <summary>
		/// Counts the ReplayStep entities stored in the replay's folder.
		/// </summary>
		public int GetStepsInReplay(AbstractUserContext context, string replayId)
		{
			ReplayStep[] steps = Folder.Folder.GetEntitiesInFolder<ReplayStep>(replayId);
			return steps.Length;
		}

		public void DeleteReplay(AbstractUserContext context, string replayId)
		{

		}

		/// <summary>
		/// Lists the folders under the replay root folder and returns each one's
		/// ContainingFolderName.
		/// </summary>
		public string[] GetReplayNames(AbstractUserContext context)
		{
			Folder.Folder[] folders = Folder.Folder.GetEntitiesInFolder<Folder.Folder>(Constants.REPLAY_FOLDER_ID);
			return folders.Select<Folder.Folder, string>(f => f.ContainingFolderName).ToArray();
		}

		/// <summary>
		/// Array.Sort orders the steps by ReplayStep's own comparison. Each step's serviceCall
		/// attributes then become a PlayBackStepInfo indexed by its ReplayIndex. whenRun and
		/// timeTaken go through long.Parse, so a value that is not integer text throws and no list
		/// is returned.
		/// </summary>
		public PlayBackStepInfo[] GetPlayBackStepInfo(AbstractUserContext context, string replayId)
		{
			ReplayStep[] steps = Folder.Folder.GetEntitiesInFolder<ReplayStep>(replayId);
			Array.Sort(steps);
			List<PlayBackStepInfo> result = new List<PlayBackStepInfo>();
			foreach (ReplayStep step in steps)
			{
				XmlReader parser = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(step.Instructions)));

				if (!parser.ReadToFollowing("serviceCall"))
				{
					throw new LoggedException("could not find service class");
				}

				parser.MoveToAttribute("className");
				string serviceName = parser.Value;

				parser.MoveToAttribute("methodName");
				string methodName = parser.Value;

				parser.MoveToAttribute("timeTaken");
				string howLong = parser.Value;

				parser.MoveToAttribute("whenRun");
				string timeAdded = parser.Value;

				result.Add(new PlayBackStepInfo(step.ReplayIndex, serviceName, methodName, long.Parse(timeAdded), long.Parse(howLong),step));
			}
			return result.ToArray();
            
           
		}

		/// <summary>
		/// Starts playback on a new background thread and returns at once with a new GUID string;
		/// background threads do not keep the process alive.
		/// </summary>
		[LicenseLevelCheck(LicensingCore.LicenseActions.AdvancedSystemTools)]
		public string PlaybackRecordingWithRecordedWaitTimes(AbstractUserContext context, string sessionName, string replayId)
		{
			string key = Guid.NewGuid().ToString();
            Thread thread = new Thread(new PlayWithRecordedTimes(context, replayId, this).Start);
            thread.IsBackground = true;
			thread.Start();
			return key;
		}

		/// <summary>
		/// Like the recorded-times playback, but pauses between steps that were recorded more than
		/// a second apart.
		/// </summary>
		[LicenseLevelCheck(LicensingCore.LicenseActions.AdvancedSystemTools)]
		public string PlaybackRecordingWithArtificalWaitTimes(AbstractUserContext context, string sessionName, string replayId, int minTimeInSeconds, int maxTimeInSeconds)
		{
			string key = Guid.NewGuid().ToString();
            Thread thread = new Thread(new PlayWithArtificialWaitTimes(context, replayId, this, minTimeInSeconds, maxTimeInSeconds).Start);
            thread.IsBackground = true;
            thread.Start()
			;
			return key;
		}

		/// <summary>
		/// Like the other playbacks, but runs the steps back to back.
		/// </summary>
		public string PlaybackRecordingWithNoWaitTimes(AbstractUserContext context, string sessionName, string replayId)
		{
			string key = Guid.NewGuid().ToString();
			Thread thread = new Thread(new PlaybackWithNoWait(context, replayId, this).Start);
            thread.IsBackground = true;
            thread.Start();
			return key;
		}

		private class PlayWithRecordedTimes
		{
			private AbstractUserContext context;

			private string replayId;

			private ReplayService service;

			/// <summary>
			/// Counts running playbacks of this class only. Each nested class keeps its own count,
			/// and the last playback of a class to finish saves the profiler data.
			/// </summary>
			static int playbackCount = 0;

			public PlayWithRecordedTimes(AbstractUserContext context, string replayId, ReplayService service)
			{
				this.context = context;
				this.replayId = replayId;
				this.service = service;
			}

			public void Start()
			{
				playbackCount++;
				// Registers the user context on the new thread and flags the thread as playing
				// back, so the replayed calls see both; the finally block undoes both.
				UserContextHolder.Register(context);
				IsPlayingBack = true;

				try
				{
					PlayBackStepInfo[] stepInfos = service.GetPlayBackStepInfo(context, replayId);
					long previousStepTime = 0;
					foreach (PlayBackStepInfo stepInfo in stepInfos)
					{
						// Sleeps for the gap between consecutive recorded times, in milliseconds:
						// steps at 1500 and 4000 give a 2500 ms pause. A recorded time of 0 leaves
						// the previous time unset, so the next step runs without a pause.
						// Thread.Sleep throws on a gap below -1, outside the inner try, which ends
						// playback through the outer catch.
						if (previousStepTime != 0)
						{
							Thread.Sleep((int)(stepInfo.TimeIntoSessionWhenCalled - previousStepTime));
							previousStepTime = stepInfo.TimeIntoSessionWhenCalled;
						}
						else
						{
							previousStepTime = stepInfo.TimeIntoSessionWhenCalled;
						}
						try {
							service.PlayBackStep(context,stepInfo);
						}
						catch (Exception ex)
						{
							// A step that throws ends this playback, and the remaining steps are
							// skipped.
							break;
							
						}

					}
				}
				catch (Exception ex)
				{
					new Log("Replay Service").Warn(ex, "Error starting replay");
					// The return still runs the finally block, so the counter, context and flag
					// are reset.
					return;
				}

				finally
				{
					playbackCount--;

					if (playbackCount == 0)
					{
						ProfilerService.SaveProfileData();
					}

					UserContextHolder.UnRegister(context, true);
					IsPlayingBack = false;
				}
			}
		}

		private class PlayWithArtificialWaitTimes
		{
			private AbstractUserContext context;

			private string replayId;

			private ReplayService service;

			private int min;

			private int max;

			static int playbackCount = 0;

			public PlayWithArtificialWaitTimes(AbstractUserContext context, string replayId, ReplayService service, int min, int max)
			{
				this.context = context;
				this.replayId = replayId;
				this.service = service;
				this.min = min;
				this.max = max;
			}

			public void Start()
			{
				playbackCount++;
				UserContextHolder.Register(context);
				IsPlayingBack = true;
				
				try
				{
					PlayBackStepInfo[] stepInfos = service.GetPlayBackStepInfo(context, replayId);
					long previousStepTime = 0;
					foreach (PlayBackStepInfo stepInfo in stepInfos)
					{
						if (previousStepTime == 0)
						{
							previousStepTime = stepInfo.TimeIntoSessionWhenCalled;
						}
						else
						{
							// Pauses only for recorded gaps over 1000 ms, for r.Next(min, max)
							// seconds. Min 2 and max 5 give 2, 3 or 4 seconds, since max is
							// excluded. Random.Next throws when min exceeds max, which ends
							// playback through the outer catch.
							if (stepInfo.TimeIntoSessionWhenCalled - previousStepTime > 1000)
							{
								Random r = new Random();
								Thread.Sleep(r.Next(min, max) * 1000);
							}
							previousStepTime = stepInfo.TimeIntoSessionWhenCalled;
						
						}
						try {
							service.PlayBackStep(context,stepInfo);
						}
						catch (Exception ex)
						{
							break;
							
						}

					}
				}
				catch (Exception ex)
				{
					new Log("Replay Service").Warn(ex, "Error starting replay");
					return;
				}

				finally
				{
					playbackCount--;

					if (playbackCount == 0)
					{
						ProfilerService.SaveProfileData();
					}

					IsPlayingBack = false;
					UserContextHolder.UnRegister(context, true);

				}

			}
		}

		private class PlaybackWithNoWait
		{
			private AbstractUserContext context;

			private string replayId;

			private ReplayService service;

			static int playbackCount = 0;

			public PlaybackWithNoWait(AbstractUserContext context, string replayId, ReplayService service)
			{
				this.context = context;
				this.replayId = replayId;
				this.service = service;
			}

			public void Start()
			{
				playbackCount++;
				UserContextHolder.Register(context);
				IsPlayingBack = true;

				try
				{
					PlayBackStepInfo[] stepInfos = service.GetPlayBackStepInfo(context, replayId);

					// Steps run one after another with no pause.
					foreach (PlayBackStepInfo stepInfo in stepInfos)
					{
						try {
							service.PlayBackStep(context,stepInfo);
						}
						catch (Exception ex)
						{
							break;
							
						}


					}
				}
				catch (Exception ex)
				{
					new Log("Replay Service").Warn(ex, "Error starting replay");
					return;
				}

				finally
				{
					playbackCount--;

					if (playbackCount == 0)
					{
						ProfilerService.SaveProfileData();
					}

					IsPlayingBack = false;
					UserContextHolder.UnRegister(context, true);
				}
			}
		}

	}


	/// <summary>
	/// Data contract for one stored step: its ReplayIndex, service class and method, the whenRun
	/// time used for pacing, the timeTaken duration and the step itself.
	/// </summary>
	[DataContract]
	public class PlayBackStepInfo
	{
		private int number;

		private string serviceName;

		private string methodName;

		private long timeIntoSessionWhenCalled;

		private long timeCallTook;

		private ReplayStep step;

		public PlayBackStepInfo(int number,string serviceName, string methodName, long timeIntoSessionWhenCalled, long timeCallTook, ReplayStep step)
		{
			this.number = number;
			this.serviceName = serviceName;
			this.methodName = methodName;
			this.timeIntoSessionWhenCalled = timeIntoSessionWhenCalled;
			this.timeCallTook = timeCallTook;
			this.step = step;
		}

		public PlayBackStepInfo()
		{

		}

		[DataMember]
		public int Number
		{
			get
			{
				return this.number;
			}
			set
			{
				this.number = value;
			}
		}

		[DataMember]
		public string ServiceName
		{
			get
			{
				return this.serviceName;
			}
			set
			{
				this.serviceName = value;
			}
		}

		[DataMember]
		public string MethodName
		{
			get
			{
				return this.methodName;
			}
			set
			{
				this.methodName = value;
			}
		}

		[DataMember]
		public long TimeIntoSessionWhenCalled
		{
			get
			{
				return this.timeIntoSessionWhenCalled;
			}
			set
			{
				this.timeIntoSessionWhenCalled = value;
			}
		}

		[DataMember]
		public long TimeCallTook
		{
			get
			{
				return this.timeCallTook;
			}
			set
			{
				this.timeCallTook = value;
			}
		}

		[DataMember]
		public ReplayStep Step
		{
			get
			{
				return this.step;
			}
			set
			{
				this.step = value;
			}
		}
	}

	/// <summary>
	/// Pairs a variable name with the numbers of the steps that use it.
	/// </summary>
	public class ReplayStepInfo
	{
		private string variableName;
		private int[] usedInSteps;

		public string VariableName
		{
			get
			{
				return this.variableName;
			}
			set
			{
				this.variableName = value;
			}
		}

		public int[] UsedInSteps
		{
			get
			{
				return this.usedInSteps;
			}
			set
			{
				this.usedInSteps = value;
			}

		}
	}

	/// <summary>
	/// Thread job that starts a recording in two passes. The first run sets IsStartingRecording,
	/// warns the account and requeues the job five seconds later. The second run announces the
	/// start and calls StartRecord with a system user context, using the job id as the replay id.
	/// </summary>
	internal class StartLoadTest : IThreadJob
	{
		private string id;
		private readonly string _accountId;
        private bool _initial;

		public StartLoadTest(String id, String accountId)
		{
			this.id = id;
			_accountId = accountId;
			_initial = true;
		}

		public string Id
		{
			get
			{
				return this.id;
			}
		}

		public void Run()
		{
			if (_initial)
			{
				ReplayService.IsStartingRecording = true;
				var notification = new NotificationMessage("Automated Testing Recording",
					"Automated Testing Recording will start in 5 seconds.  You will be notified when it starts.  To end, you must click action in automated test folder that you created.");

				ClientEventsService.SendEvent(_accountId, Constants.UI_NOTIFICATION_QUEUE_NAME, notification);
				_initial = false;
				ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(5), this);
				return;
			}
			var notification2 = new NotificationMessage("Automated Testing Recording",
				"Recording is now starting.  To end, you must click action in automated test folder that you created.");

			ClientEventsService.SendEvent(_accountId, Constants.UI_NOTIFICATION_QUEUE_NAME, notification2);
			ReplayService.Instance.StartRecord(new SystemUserContext(), Id);
		}
	}
}
