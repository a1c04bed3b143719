/*
 * Wraps intercepted service calls. BeforeInvokeHook runs before the call, then AfterInvokeHook
 * runs on success or OnExceptionHook on failure, and each runs aspect attributes from the target
 * class and then the method. Thread-static state ties the hooks together: CallStack tracks nesting
 * depth, so only the outermost call (depth 0) translates dates, records the current target, member
 * and parameters, and queues API statistics. Each hook pair opens and closes two profiler entries
 * by name. Date-bearing DataContract results are deep-copied by
 * CloneObjectAndTranslateTimeViaCopy, which converts each date to the caller's time zone and
 * tracks copied objects so circular references are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.AOP;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.AOP.Impl;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.AOP
{
	public class AspectProxyFactory
	{
		private static Log log = new Log("AOP");

		/// <summary>
		/// Caches the class-level aspect attributes of each runtime type, in reverse of the order
		/// reflection returns them.
		/// </summary>
		public static DictionaryCache<Type, AspectMethodAttribute[]> classAOPAttributes = new DictionaryCache<Type, AspectMethodAttribute[]>();
		/// <summary>
		/// Keyed by "TypeFullName..Member" and holds the class attributes followed by the method
		/// attributes, so later calls skip reflection entirely.
		/// </summary>
		public static UpdatableCache<AspectMethodAttribute[]> classAOPMethodAttributes = new UpdatableCache<AspectMethodAttribute[]>();
		
		/// <summary>
		/// A thread-static initializer runs only on the first thread, but other threads start at
		/// the default 0, which is the same value. BeforeInvokeHook raises it and AfterInvokeHook
		/// and OnExceptionHook lower it.
		/// </summary>
		[ThreadStatic]
		public static int CallStack = 0;
		/// <summary>
		/// Non-null while AfterInvokeHook translates a result, so intercepted calls made during the
		/// clone do not start a second translation.
		/// </summary>
		private static readonly ThreadVariable<object> IsSerializingInAfterInvokeHook = new ThreadVariable<object>("IsSerializingInAfterInvokeHook");


		/// <summary>
		/// This and the next three fields are set only by a depth-0 BeforeInvokeHook. The hooks
		/// clear target, member and parameters again when depth returns to 0, but AOPMethodType is
		/// left as it was.
		/// </summary>
		[ThreadStatic]
		static public object AOPTarget = null;

		[ThreadStatic]
		static public System.Reflection.MemberInfo AOPMemberInfo = null;

		[ThreadStatic]
		static public MethodType AOPMethodType;

		[ThreadStatic]
		static public AspectParameter[] AOPParameters = null;

		/// <summary>
		/// True only while aspect attributes are being run by one of the hooks.
		/// </summary>
		[ThreadStatic]
		static public bool AOPRunningHooks = false;


	

		public static Type GenerateProxyType(Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtualMethods)
		{
			return null;
		}

		/// <summary>
		/// Returns class attributes first, then method attributes, each group reversed from
		/// reflection order. For example, class [A1, A2] and method [M] give [A2, A1, M]. The
		/// result is a copy, so callers cannot alter the cache.
		/// </summary>
		public static TorveNor.AOP.AspectMethodAttribute[] GetAttributesForMethod(object methodTarget, System.Reflection.MemberInfo method)
		{
			// method.ToString includes the parameter types, so overloads get separate keys.
			string key = methodTarget.GetType().FullName + ".." + method.ToString();
			if (classAOPMethodAttributes.ContainsKey(key))
			{
				return classAOPMethodAttributes[key].ToArray();
			}
			List<TorveNor.AOP.AspectMethodAttribute> results= new List<TorveNor.AOP.AspectMethodAttribute>();
			object[] attribs = null;
			// The class part is cached per type, so every method of the type reuses one reflection
			// lookup.
			if (classAOPAttributes.ContainsKey(methodTarget.GetType()))
			{
				results.AddRange(classAOPAttributes[methodTarget.GetType()].ToArray());
			}
			else
			{
				attribs = methodTarget.GetType().GetCustomAttributes(typeof(AspectMethodAttribute), true);
				if (attribs != null)
				{
					foreach(AspectMethodAttribute aPMethodAttribute in attribs.Reverse<object>())
					{
						results.Add(aPMethodAttribute);
					}
				}
				// This is stored before the method attributes are appended, so the per-type entry
				// holds class attributes only.
				classAOPAttributes[methodTarget.GetType()] = results.ToArray();
			}
			attribs = method.GetCustomAttributes(typeof(AspectMethodAttribute), true);
			if (attribs != null)
			{
				foreach(AspectMethodAttribute aPMethodAttribute in attribs.Reverse<object>())
				{
					results.Add(aPMethodAttribute);
				}
			}
			classAOPMethodAttributes[key] =  results.ToArray();
			return results.ToArray();
		}

		/// <summary>
		/// Returns the value supplied by an attribute that cancels the call, setting
		/// cancelInvokation; otherwise it returns null with cancelInvokation false.
		/// </summary>
		public static object BeforeInvokeHook(object methodTarget, System.Reflection.MemberInfo memberInfo, AspectParameter[] parms, MethodType methodType, out bool cancelInvokation)
		{
			AOPRunningHooks = true;
			try
			{
				// Dates are translated only for an outermost method call whose first parameter is
				// an AbstractUserContext. Each other non-null parameter is replaced by its
				// UTC-translated form in the account's time zone.
				if (CallStack == 0 
					&& methodType == MethodType.Method
					&& !parms.IsEmpty() )
				{
					//if this is a business call and the first parameter is the userContext
					AspectParameter parameter = parms.FirstOrDefault();
					var userContext = parameter?.Value as AbstractUserContext;
					if (userContext != null && userContext != null)
					{
						// if TimeZone Translation is not enabled then do not translate dates
						// OR if the method has the DoNotTranslateDate attribute
						bool translateDate =
								((ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation
									  && memberInfo.GetCustomAttribute<DoNotTranslateDateAttribute>() == null));
					   
						foreach (var aspectParameter in parms)
						{
							if (aspectParameter == parameter || aspectParameter.Value==null) continue;
							if (translateDate)
							{
									aspectParameter.Value = DateUtilities.TranslateAllDatesToUTC(aspectParameter.Value, userContext.GetAccount().GetUserTimeZone(), true,null);
							}
						}
					}
				}

				// Pushes a boundary profile and then the method profile. The matching hooks pop
				// them in reverse, matching by name. Methods excluded from profiling set
				// excludeInProfile instead.
				if (DoNotProfileAttribute.ProfileMethod(memberInfo))
				{
					ProfilerService.StartProfile(ProfilerType.Service, "Service Call Boundary", null, CallStack);
					ProfilerService.StartProfile(ProfilerType.Service, BuildMethodProfileName(methodTarget, memberInfo), null, CallStack);
				}
				else
					ProfilerService.excludeInProfile = true;
				log.Info("[Start] " + methodTarget.GetType().Name + " - " + memberInfo.Name + "  [call stack depth] " + CallStack.ToString());

				// Formatting a parameter calls its ToString, which may throw, so logging failures
				// are swallowed.
				try
				{
					if (parms != null)
					{
						foreach(AspectParameter parm in parms)
						{
							log.Info(string.Format("[Method Parameter] {0}  =  {1}", parm.Name, parm.Value == null ? "null" : parm.Value));
						}
					}
				}
				catch 
				{
				}

				// Only the outermost call records the heartbeat API call and the thread-static
				// current-call fields.
				if (CallStack == 0)
				{
					CaptureHeartbeat.CurrentCaptureData.AddAPICall(methodTarget.GetType().Name, memberInfo.Name);
					AOPMemberInfo = memberInfo;
					AOPMethodType = methodType;
					AOPParameters = parms;
					AOPTarget = methodTarget;
				}
				TorveNor.AOP.AspectMethodAttribute[] attribs = GetAttributesForMethod(methodTarget, memberInfo);
				TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData data = new TorveNor.AOP.AspectMethodAttribute.BeforeInvokeData(methodTarget, memberInfo.Name, parms, methodType, memberInfo, CallStack);
				object result= null;
				cancelInvokation = false;
				// Attributes run in order. One whose instructions have RunMethod false cancels the
				// call and supplies ReturnResult. If a second attribute also cancels, a
				// LoggedException is thrown, because only one result can be returned.
				foreach(AspectMethodAttribute attrib in attribs)
				{
					try
					{
                        
						TorveNor.AOP.AspectMethodAttribute.BeforeMethodInstructions instructions = attrib.BeforeInvoke(data); 
						if (   instructions!= null 
							&& instructions.RunMethod == false)
						{
							if (cancelInvokation)
							{
								//already have a method result
								throw new LoggedException("more than one AspectMethodAttribute is providing a method result");
							}
							cancelInvokation= true;
							result = instructions.ReturnResult;
						}
					}
					catch (Exception expt)
					{
						// Session, initialization and login failures are logged at debug level and
						// everything else at error level. Every exception is rethrown.
						if (expt is InvalidUserSessionException 
							|| expt is InitializationInProgressException
							|| expt is InvalidUserAndPasswordException)
						{
							//log at debug level so that a bungtastic number of expceptions dont show up
							log.Debug("error invoking Before Attribute " + attrib.ToString());
						}
						else
						{
							log.Error("error invoking Before Attribute " + attrib.ToString());
						}
						throw;			
					}
				}
				return (result);
			}
			finally
			{
				AOPRunningHooks = false;
				// Depth rises in finally, even when an attribute throws, and only after the
				// attributes ran. So the outermost call sees 0 here, and the After and OnException
				// hooks, which decrement first, also see 0 for it.
				CallStack++;
				// A depth of 1 means the call that just entered is outermost. Statistics services
				// are excluded so that queuing statistics does not record itself.
				if(   !(methodTarget is IClientStatisticService) 
				   && CallStack == 1)
				{
					if (ClientStatisticsSettings.Instance.ApiCallsSummary)
					{
						RecordStatThreadJob.ApiCallsSummary++;
					}
					if (ClientStatisticsSettings.Instance.ApiCalls)
					{
						ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
							new ClientStatistic()
							{
								ActionName = "API/Before",
								DateTime = DateUtilities.Now(),
								EmailAddress = UserContextHolder.GetRootUserContext() == null
									? null
									: UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
								SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
								UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
								SectionName = methodTarget.GetType().Name,
								SubSectionName = memberInfo.Name,
							});
					}
				}
			}
		}

		/// <summary>
		/// Lowers the depth first so it matches the value BeforeInvokeHook saw. It then runs the
		/// attributes, which may replace ResultValue through data, and returns data.ResultValue
		/// after any date translation.
		/// </summary>
		public static object AfterInvokeHook(object methodTarget, System.Reflection.MemberInfo memberInfo, object resultValue, AspectParameter[] parms, MethodType methodType, TimeSpan timeTaken)
		{
			CallStack--;
			// Seconds are truncated by the int cast; for example, 2.9 s is recorded as 2.
			if(   !(methodTarget is IClientStatisticService) 
			   && CallStack == 0 
			   && ClientStatisticsSettings.Instance.ApiCalls)
			{
				ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
					new ClientStatistic()
					{
						ActionName = "API/After",
						DateTime = DateUtilities.Now(),
						EmailAddress = UserContextHolder.GetRootUserContext() == null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
						SectionName = methodTarget.GetType().Name,
						SubSectionName = memberInfo.Name,
						SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
						UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
						TimeTakenInSeconds = (int)timeTaken.TotalSeconds,
					});
			}
			
			// Attributes get AfterInvokeData carrying the depth. A failing attribute is logged and
			// rethrown, and the finally block still resets AOPRunningHooks.
			TorveNor.AOP.AspectMethodAttribute[] attribs = GetAttributesForMethod(methodTarget, memberInfo);
			TorveNor.AOP.AspectMethodAttribute.AfterInvokeData data = new TorveNor.AOP.AspectMethodAttribute.AfterInvokeData(methodTarget, memberInfo.Name, resultValue, parms, methodType, timeTaken, memberInfo, CallStack);
			AOPRunningHooks = true;
			try
			{
				foreach(AspectMethodAttribute attrib in attribs)
				{
					try
					{
						attrib.AfterInvoke(data);
					}
					catch (Exception expt)
					{
						log.Error(expt, "error invoking After Attribute " + attrib.ToString());
						
						throw;			
					}
				}
			}
			finally
			{
				AOPRunningHooks = false;
			}
			// The method profile is closed only if it is the bottom entry by name, and the
			// boundary below it only if it is next. If any other profile is left open on top,
			// nothing is closed here.
			if (DoNotProfileAttribute.ProfileMethod(memberInfo))
			{
				ProfileObject bottomProfileObject = ProfilerService.GetBottomProfileObject();

				if (bottomProfileObject != null && bottomProfileObject.ProfileName.Equals(BuildMethodProfileName(methodTarget, memberInfo)))
				{
					ProfilerService.RecordEndProfile(bottomProfileObject, timeTaken, CallStack);

					ProfileObject bp2 = ProfilerService.GetBottomProfileObject();
					if (bp2 != null && bp2.ProfileName == "Service Call Boundary")
					{
						ProfilerService.RecordEndProfile(bp2, timeTaken, CallStack);
					}
				}
				
			}
			log.Info("[Start] " + methodTarget.GetType().Name + " > " + memberInfo.Name + "  [call stack depth] " + CallStack.ToString() +"  [time taken] " + timeTaken.TotalMilliseconds.ToString()+"ms");
			// ToString on the result may throw, so that failure is ignored.
			if (log.IsDebugEnabled && resultValue != null)
			{
				try
				{
					log.Debug("[return value] " + resultValue.ToString());					
				}
				catch 
				{
				}
			}

			// time zone translation is done here for services so that it may execute the duration of the call in the AOP as well
			// the time translation is done mostly after the actual method call because otherwise some of the methods code will fail
			if (data.ResultValue != null 
				&& CallStack == 0 
				&& methodType == MethodType.Method
				&& !parms.IsEmpty() 
				&& IsSerializingInAfterInvokeHook.Value == null)
			{
				// Marks translation in progress. The finally block clears it even when cloning
				// throws.
				IsSerializingInAfterInvokeHook.Value = true;
				try
				{
				//if this is a business call and the first parameter is the userContext
				AspectParameter parameter = parms.FirstOrDefault();
				// Translation also requires no DoNotTranslateDate attribute and a result type
				// containing dates. Only results whose type, or element type for arrays, is a
				// DataContract are cloned, copying fields and DataMember properties only.
				if (parameter != null && parameter.Value is AbstractUserContext)
				{
					var parmAccount = parameter.Value as AbstractUserContext;
					// if the method has the DoNotTranslateDate attribute
					if (parmAccount != null
						&& memberInfo.GetCustomAttribute<DoNotTranslateDateAttribute>() == null
						&& DateUtilities.HasDate(data.ResultValue.GetType(), true))
					{
						//this call will convert all times for every field with a datetime value
						//so for a big data set this could take a poll eval
						//if they are returning a only simple data type then possible not needed but
						//for now I am defaulting to It's okay
						Type type = data.ResultValue.GetType();
						if (type.IsArray)
						{
							type = type.GetElementType();
						}
						if (type.GetCustomAttribute<DataContractAttribute>() != null)
		                {
							data.ResultValue = CloneObjectAndTranslateTimeViaCopy(data.ResultValue, copyFields: true, copyProperties: true, onlyDataMembers: true,timeZone: parmAccount.GetAccount().GetUserTimeZone());
						}
					}
				}
				}
				finally
				{
					IsSerializingInAfterInvokeHook.Value = null;
				}
			}

			// Clears the outer-call fields once the outermost call completes.
			if (CallStack == 0)
			{
				AOPParameters = null;
				AOPTarget = null;
				AOPMemberInfo = null;
			}
			return (data.ResultValue);
		}

		private static string BuildMethodProfileName(object methodTarget, System.Reflection.MemberInfo memberInfo)
		{
			return (methodTarget.GetType().Name + " > " + memberInfo.Name);
		}

		/// <summary>
		/// Closes the profiles, lowers the depth, queues an exception statistic, runs the
		/// on-exception aspects, and finally may throw an unwrapped business exception instead of
		/// returning.
		/// </summary>
		public static void OnExceptionHook(object methodTarget, System.Reflection.MemberInfo memberInfo, AspectParameter[] parms, MethodType methodType, Exception exception)
		{
			
			//
			// this rollup the profiler back up to the top ( but should not be any other service call profiles on the stack)
			//
			if (DoNotProfileAttribute.ProfileMethod(memberInfo))
			{
				// No timeTaken is passed in, so the duration is measured from the method profile's
				// start time.
				ProfileObject bottomProfileObject = ProfilerService.GetBottomProfileObject();

				if (bottomProfileObject != null && bottomProfileObject.ProfileName.Equals(BuildMethodProfileName(methodTarget, memberInfo)))
				{
					ProfilerService.RecordEndProfile(bottomProfileObject, DateUtilities.Now().Subtract(bottomProfileObject.StartTime), 0);

					ProfileObject bp2 = ProfilerService.GetBottomProfileObject();
					if (bp2 != null && bp2.ProfileName == "Service Call Boundary")
					{
						ProfilerService.RecordEndProfile(bp2, DateUtilities.Now().Subtract(bottomProfileObject.StartTime), CallStack);
					}
				}
			}
			CallStack--;
			if ( !(methodTarget is IClientStatisticService)
				&& CallStack == 0
				&& ClientStatisticsSettings.Instance.ApiCalls)
			{
				ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic()
				{
					ActionName = "API/Exception",
					DateTime = DateUtilities.Now(),
					EmailAddress =UserContextHolder.GetRootUserContext() == null? null: UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
					SectionName = methodTarget.GetType().Name,
					SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
					UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
					SubSectionName = memberInfo.Name,
				});
			}
			
			// Class aspects are found by the IOnExceptionMethodAttribute type, and method aspects
			// by AspectOnExceptionMethodAttribute. Each group is reversed, with the class group
			// first, and the lists are not cached.
			List<IOnExceptionMethodAttribute> aspects = new List<IOnExceptionMethodAttribute>();

			//
			// include class based aspects first
			//
			object[] attribs = methodTarget.GetType().GetCustomAttributes(typeof(IOnExceptionMethodAttribute), true);
			if (attribs != null)
			{
				foreach(IOnExceptionMethodAttribute onExceptionAspect in attribs.Reverse<object>())
				{
					aspects.Add(onExceptionAspect);
				}
			}
			//
			// always attach method attribs last
			//
			attribs = memberInfo.GetCustomAttributes(typeof(AspectOnExceptionMethodAttribute), true);
			if (attribs != null)
			{
				foreach(IOnExceptionMethodAttribute onExceptionAspect in attribs.Reverse<object>())
				{
					aspects.Add(onExceptionAspect);
				}
			}

			AspectOnExceptionMethodAttribute.OnExceptionData data = new AspectOnExceptionMethodAttribute.OnExceptionData(methodTarget, memberInfo.Name, parms, methodType, memberInfo, exception, CallStack);
			AOPRunningHooks = true;
			try
			{
				foreach(IOnExceptionMethodAttribute attrib in aspects)
				{
					try
					{
						attrib.OnException(data);
					}
					catch (Exception expt)
					{
						log.Error(expt, "error invoking OnException Attribute " + attrib);
						throw;			
					}
				}
			}
			finally
			{
				AOPRunningHooks = false;
			}

			if (CallStack == 0)
			{
				AOPParameters = null;
				AOPTarget = null;
				AOPMemberInfo = null;
			}
			//look for all the BusinessRuleExceptions and rethrow them 
			//in its raw form so that the message is seen as is to show its business related
			Exception processedException = exception;
			// Walks inner exceptions, stopping at a BusinessRuleException or at the innermost one.
			// For example, Wrapper(Invocation(BusinessRule)) yields the BusinessRule. Any other
			// type is reached only as the innermost exception.
			while (processedException != null && !(processedException is BusinessRuleException) && processedException.InnerException != null)
			{
				processedException = processedException.InnerException;
			}
			//reset the stacktrace to not start include the Invoke of the AOP stack
			if (processedException != null && processedException != exception)
			{
				if (processedException is BusinessRuleException || processedException is BusinessRuleFrameworkException)
				{
					// The inner exception is thrown only if it differs from the original.
					// Otherwise the method returns normally and the caller handles the original
					// exception.
					throw processedException;
				}
			}
		}

		// This function takes an object *o* and returns a newly created version of *o* where all date times are translated from UTC to the requested users timezone
		public static object CloneObjectAndTranslateTimeViaCopy(object o, bool copyFields = true, bool copyProperties = true, bool onlyDataMembers = false, TimeZoneInfo timeZone = null, IDictionary<object,object> copiedItems = null)
		{
			// The whole recursive copy runs under one profile name.
			using (ProfilerService.StartProfile(ProfilerType.Method, "Translate Time (Clone)"))
			{
				// One dictionary is passed down the recursion, so an object reached twice maps to
				// the same copy.
				if (copiedItems == null)
				{
					//a dictionary of every object that has been copied
					//this is to keep track of circular references
					copiedItems = new Dictionary<object, object>(new ReferenceEqualsComparitor());
				}

				// handle Single values
				// obtains the value from the serialized object (the copied object) and translates the date time
				if (o == null)
				{
					return null;
				}
				else if (o.GetType().IsSimpleType())
				{
					// Dates are converted only when time zone translation is on. Otherwise dates
					// fall through to the MinValue handling below.
					if (ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation && o is DateTime)
					{
						return DateUtilities.ToUserTime((DateTime)o, timeZone);
					}
					else if (ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation && o is DateTime?)
					{
						DateTime? val = (DateTime?)o;
						return DateUtilities.ToUserTime(val.Value, timeZone);
					}
					// this is a fix for DateTime.MinValue is invalid in the browsweer since its undefined
					if (o is DateTime)
					{
						// An Unspecified DateTime.MinValue becomes tick 0 with Kind Utc, the same
						// instant but with an explicit kind. Other dates pass through unchanged.
						var date = (DateTime)o;
						if (date == DateTime.MinValue && date.Kind == DateTimeKind.Unspecified)
						{
							return new DateTime(0, DateTimeKind.Utc);
						}
						return date;
					}
					else if (o is DateTime?)
					{
						var date = (DateTime?)o;
						if (date.HasValue && date.Value == DateTime.MinValue)
						{
							var val = date.Value;
							if (val.Kind == DateTimeKind.Unspecified)
							{
								date = new DateTime(0, DateTimeKind.Utc);
							}
						}
						return date;
					}
					return o;
				}
				else if (o is Date && ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation)
				{ 
					var val = (o as Date).Value;
					return new Date(DateUtilities.ToUserTime(val.Value, timeZone));
				}
				else if (o.GetType().IsArray)
				{
					// Byte arrays and arrays of non-date simple types are returned as the same
					// instance, not copied.
					if (o.GetType() == typeof(byte[]))
					{
						return o;
					}
					if (o.GetType().GetElementType().IsSimpleType()
						&& o.GetType().GetElementType() != typeof(DateTime)
						&& o.GetType().GetElementType() != typeof(DateTime?))
					{
						return o;
					}
					// Every other array is rebuilt element by element with translated copies.
					Array newArray = Array.CreateInstance(o.GetType().GetElementType(), (o as Array).Length);
					for (int i = 0; i < newArray.Length; i++)
					{
						newArray.SetValue(CloneObjectAndTranslateTimeViaCopy((o as Array).GetValue(i), copyFields, copyProperties, onlyDataMembers, timeZone, copiedItems), i);
					}
					return newArray;
				}
				else if (o is System.Collections.IList)
				{
					// The list instance comes from CreateObject and is filled with a translated
					// copy of each item in order.
					System.Collections.IList returnList = CreateObject(o, o.GetType()) as System.Collections.IList;
					foreach (var subItem in (o as System.Collections.IList))
					{
						returnList.Add(CloneObjectAndTranslateTimeViaCopy(subItem, copyFields, copyProperties, onlyDataMembers, timeZone, copiedItems));
					}
					return returnList;
				}
				else
				{
					Type type = o.GetType();

					// DataPair instances are never tracked, so each occurrence is copied
					// separately.
					if (type != typeof(TorveNor.ServiceLayer.Services.ContextData.DataPair)) 
					{ 
						object orig = null;
					
						if (copiedItems.TryGetValue(o, out orig))
						{
							return orig;
						}
					}
					object result = CreateObject(o,type);

					// CreateObject returns the original when it cannot or need not build a copy.
					// That object is then returned without its members being translated.
					if (o == result)
					{
						return result;
					}


					
					if (type != typeof(TorveNor.ServiceLayer.Services.ContextData.DataPair))
					{
						// The copy is registered before its members are copied. A cycle back to o,
						// such as A.Parent = B and B.Child = A, then resolves to this copy instead
						// of recursing forever.
						copiedItems[o] = result;
					}

					foreach (TorveNor.Utilities.Data.DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false))
					{
						// Only members that can be both read and written are copied. Fields marked
						// NonSerialized and, when onlyDataMembers is set, properties without
						// DataMember are skipped. A member that throws is logged and keeps the
						// value the new instance was constructed with.
						if (accessor.CanRead && accessor.CanWrite)
						{
							try
							{

								if (copyFields && (accessor.Target as System.Reflection.FieldInfo != null))
								{
									if (accessor.GetCustomAttributes(typeof(NonSerializedAttribute), true).IsNotEmpty())
									{
										continue;
									}
									accessor.SetValue(result, CloneObjectAndTranslateTimeViaCopy(accessor.GetValue(o), copyFields, copyProperties, onlyDataMembers, timeZone, copiedItems));
								}
								if (copyProperties && (accessor.Target as System.Reflection.PropertyInfo) != null)
								{
									if (onlyDataMembers && accessor.GetCustomAttributes(typeof(DataMemberAttribute), true).IsEmpty())
									{
										continue;
									}
									accessor.SetValue(result, CloneObjectAndTranslateTimeViaCopy(accessor.GetValue(o), copyFields, copyProperties, onlyDataMembers, timeZone, copiedItems));
								}
							}
							catch (Exception exception)
							{
								new Log("Data Utilities").Error("error doing property " + accessor.Name + " in type " + o.GetType().Name + " Error " + exception.ToString());
							}
						}
					}
					return result;
				}
			}
		}

		/// <summary>
		/// A DataPair whose OutputValue is null or a non-date simple value is returned as is, and
		/// so is an object without a parameterless constructor. Otherwise a new instance is built,
		/// falling back to an uninitialized object, with no constructor run, if construction
		/// throws.
		/// </summary>
		private static object CreateObject(object o, Type t)
		{
			if (o is DataPair dataPair)
			{
				var value = dataPair.OutputValue;

				if (value == null)
				{
					return dataPair;
				}

				var type = value.GetType();

				if (type.IsSimpleType()
					&& type != typeof(DateTime)
					&& type != typeof(DateTime?))
				{
					return dataPair;
				}
			}

			object result = null;
			// Checks t but constructs o.GetType(). Callers in this class pass o.GetType() as t, so
			// both are the same type.
			if (t.GetConstructor(Type.EmptyTypes) == null)
			{
				new Log("Data Utilities").Info("Could not clone off object of type " + o.GetType()?.ToString() + " because did not have a parameterless constructor");
				return o;
			}
			else
			{
				try
				{
					result = Activator.CreateInstance(o.GetType());
				}
				catch (Exception ex)
				{
					new Log("Data Utilities").Error("Could not create object " + o.GetType()?.ToString() + " in clone " + ex.ToString());
					result = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(o.GetType());
				}
			}

			return result;
		}

		/// <summary>
		/// `==` on two object operands compares references, and hashes come from each object's
		/// GetHashCode, with 0 for null.
		/// </summary>
		private class ReferenceEqualsComparitor : IEqualityComparer<object>
		{
			public bool Equals(object x, object y)
			{
				return x == y;
			}
			public int GetHashCode(object obj)
			{
				if (obj == null)
				{
					return 0;
				}
				return obj.GetHashCode();
			}
		}
	}
}
