/*
 * Fills app.config with typed values for variables declared in a settings asset, first from local
 * defaults and then from a Firebase Remote Config fetch. Awake loads the first
 * RemoteConfiguratorSettings asset under Resources/Snow and then calls setDefaultValues before
 * refreshRemoteValues, so defaults are registered with Firebase before values are read back or
 * fetched. Each variable's VarType chooses how its text default is parsed and which Firebase
 * accessor is used later. An exception in one variable's step is caught and logged, and the loop
 * goes on to the next variable.
 */
using UnityEngine;
using Snow;
using Snow.Core; 
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.RemoteConfig;
using System.Threading.Tasks;

namespace Snow.Services
{
public class RemoteConfigurator : Service
{

   private RemoteConfiguratorSettings _settings;

   public RemoteConfigurator() : base() {}

   void Awake()
   {
        //Load our settings
        _settings = Resources.LoadAll<RemoteConfiguratorSettings>("Snow/")[0];

        //set defaults first
        setDefaultValues();

        //now fetch
        refreshRemoteValues();
   }

   void setDefaultValues()
   {
        //Start off with our local defaults;
        Map tempConfig = new Map();

        //This value is for firebase
        Dictionary<string, object> defaults = new Dictionary<string, object>();

        //Loop through our defined remote variables
        Log.v("RemoteConfigurator: Setting Defaults");
        // First pass: parse each DefaultValue by its declared type. bool.Parse accepts only True
        // or False, in any case, so a Bool default of "1" throws, is logged, and leaves that
        // variable out of both maps.
        foreach (var variable in _settings.RemoteVariables)
        {
                try
                {
                        //Grab the value
                        string value = variable.DefaultValue;

                        //Decode
                        switch(variable.Type)
                        {
                        case RemoteVariable.VarType.Bool:
                            // tempConfig collects values for app.config, and defaults carries the
                            // same values to Firebase.
                            bool newVal_bool = bool.Parse(value);
                            tempConfig.put(variable.Name, newVal_bool);
                            // Dictionary.Add throws on a repeated key, so a second variable with
                            // the same Name is logged as an error after its value has already gone
                            // into tempConfig.
                            defaults.Add(variable.Name, newVal_bool);
                            break;

                        case RemoteVariable.VarType.Int:
                            // int.Parse uses the current culture, unlike the Float case below.
                            int newVal_int = int.Parse(value);
                            tempConfig.put(variable.Name, newVal_int);
                            defaults.Add(variable.Name, newVal_int);
                            break;

                        case RemoteVariable.VarType.Float:
                            // Parsed with the invariant culture, so a default like "1.5" reads the
                            // same where the decimal separator is a comma.
                            float newVal_float = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                            tempConfig.put(variable.Name, newVal_float);
                            defaults.Add(variable.Name, newVal_float);
                            break;

                        case RemoteVariable.VarType.String:
                            tempConfig.put(variable.Name, value);
                            defaults.Add(variable.Name, value);
                            break;
                        }

                        Log.v("RemoteConfigurator: Default Value Set For: {0} == {1} (type: {2})", variable.Name, value, variable.Type.ToString());
                }
                catch
                {
                        Log.e("RemoteConfigurator: Error Setting variable default value");
                }

        } //End loop

        //Set our defaults on firebase
        FirebaseRemoteConfig.SetDefaults(defaults);

        //Now process defaults to app.config
        foreach (var variable in _settings.RemoteVariables)
        {
                // Second pass: read each value back from Firebase as text and parse it again by
                // type. Whatever Firebase reports, whether a default or an earlier activated
                // value, replaces the first-pass entry in tempConfig.
                try
                {
                        //Firebase returns a configvalue, which contains a value and source. Chaos knows why.
                        string value = FirebaseRemoteConfig.GetValue(variable.Name, null).StringValue;

                        //Decode
                        switch(variable.Type)
                        {
                        case RemoteVariable.VarType.Bool:
                            bool newVal_bool = bool.Parse(value);
                            tempConfig.put(variable.Name, newVal_bool);
                            break;

                        case RemoteVariable.VarType.Int:
                            int newVal_int = int.Parse(value);
                            tempConfig.put(variable.Name, newVal_int);
                            break;

                        case RemoteVariable.VarType.Float:
                            float newVal_float = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                            tempConfig.put(variable.Name, newVal_float);
                            break;

                        case RemoteVariable.VarType.String:
                            tempConfig.put(variable.Name, value);
                            break;
                        }

                        Log.v(string.Format("RemoteConfigurator: Value set for: {0} / {1} as {2}",variable.Name,value,variable.Type.ToString()));
                }
                catch
                {
                        Log.e("RemoteConfigurator: Error Setting value for remote variable");
                }
        } //End loop

        // If a second-pass read fails, that variable keeps its first-pass value, and everything
        // reaches app.config in this single putAll.
        app.config.putAll(tempConfig);
   }

   void refreshRemoteValues()
   {
        // A cache expiration of TimeSpan.Zero asks for fresh values however recent the cached ones
        // are.
        var fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);

        // ContinueWith is given no options, so FetchComplete runs whether the task succeeded,
        // faulted or was canceled.
        fetchTask.ContinueWith(FetchComplete);
   }

   void FetchComplete(Task fetchTask)
   {
        // The task state is only logged; what happens next depends on Info.LastFetchStatus.
        if(fetchTask.IsCanceled)
        {
                Log.w("RemoteConfigurator: FirebaseRemoteConfig: Fetch canceled");
        }
        else if(fetchTask.IsFaulted)
        {
                Log.e("RemoteConfigurator: FirebaseRemoteConfig: Fetch Faulted");
        }
        else if (fetchTask.IsCompleted)
        {
               Log.v("RemoteConfigurator: FirebaseRemoteConfig: Fetch completed successfully!");
        }



        var info = FirebaseRemoteConfig.Info;
        switch(info.LastFetchStatus)
        {
                case LastFetchStatus.Success:
                        // ActivateFetched makes the fetched values the ones GetValue returns. It
                        // is called inside the log call, so it runs whenever the status is
                        // Success.
                        Log.v("RemoteConfigurator: FireBaseRemoteConfig: Fetch Success {0}", FirebaseRemoteConfig.ActivateFetched());

                        //New temp config with our updated values
                        Map updatedConfig = new Map();

                        //Start updating
                        foreach (var variable in _settings.RemoteVariables)
                       {
                                try {

                                        // Here values come from the typed accessors instead of the
                                        // string parsing used in setDefaultValues.
                                        var configValue = FirebaseRemoteConfig.GetValue(variable.Name, null);

                                        switch(variable.Type)
                                            {
                                            case RemoteVariable.VarType.Bool:
                                                updatedConfig.put(variable.Name, configValue.BooleanValue);
                                                break;

                                            case RemoteVariable.VarType.Int:
                                                // LongValue is narrowed with an unchecked cast, so
                                                // 3000000000 becomes -1294967296.
                                                updatedConfig.put(variable.Name, (int)configValue.LongValue);
                                                break;

                                            case RemoteVariable.VarType.Float:
                                                // DoubleValue is rounded to the nearest float, which
                                                // keeps about seven significant digits.
                                                updatedConfig.put(variable.Name, (float)configValue.DoubleValue);
                                                break;

                                            case RemoteVariable.VarType.String:
                                                updatedConfig.put(variable.Name, configValue.StringValue);
                                                break;
                                        }

                                        Log.v(string.Format("RemoteConfigurator: Remote Value set for: {0} / {1} as {2}",variable.Name,configValue.StringValue, variable.Type.ToString()));

                                }
                                catch
                                {
                                        Log.e("RemoteConfigurator: Exception thrown while updating remote variable from fetch");
                                }
                   } //End for each


                        // updatedConfig holds only the variables that were read without an
                        // exception.
                        app.config.putAll(updatedConfig);


                       //Quick test
                       Log.v("RemoteConfigurator: Logging app.config-----");
                       // app.config is enumerated as DictionaryEntry pairs so that every key and
                       // value is logged.
                       foreach (DictionaryEntry entry in app.config)
                       {
                            Log.v("Key:{0} Value:{1}", entry.Key, entry.Value);
                       }

                       Log.v("RemoteConfigurator: Fetch Update Completed");

                       break;

                case LastFetchStatus.Failure:
                       switch(info.LastFetchFailureReason)
                       {
                       // Only Error and Throttled are logged; any other failure reason logs
                       // nothing.
                       case FetchFailureReason.Error:
                               Log.e("RemoteConfigurator: FireBaseRemoteConfig: Fetch failed for unknown reason");
                               break;
                       case FetchFailureReason.Throttled:
                               // For throttling, the log carries ThrottledEndTime, when fetching
                               // is allowed again.
                               Log.e("RemoteConfigurator: FireBaseRemoteConfig: " + info.ThrottledEndTime);
                               break;
                       }

                       break;

               case LastFetchStatus.Pending:
                       Log.w("RemoteConfigurator: FireBaseRemoteConfig: Latest Fetch call still pending.");
                       break;
        }
  }

}//End Class




[CreateAssetMenu(
    fileName = "RemoteConfiguratorSettings",
    menuName = "Snow/RemoteConfiguratorSettings",
    order = 1)]
[Serializable]
public class RemoteConfiguratorSettings : ScriptableObject
{

 /// <summary>
 /// Set in the editor and read by RemoteConfigurator through RemoteVariables.
 /// </summary>
 [SerializeField] RemoteVariable[] _remoteVariables;

 public RemoteVariable[] RemoteVariables { get { return _remoteVariables; } }

}

[Serializable]
public class RemoteVariable
{
        /// <summary>
        /// Name is the key used both in app.config and in Firebase Remote Config.
        /// </summary>
        public string Name;
        /// <summary>
        /// Stored as text and parsed by Type: True or False for Bool, and a dot as decimal
        /// separator for Float.
        /// </summary>
        public string DefaultValue;

        public enum VarType{
                Bool,
                Int,
                Float,
                String
        };

        /// <summary>
        /// Type selects the parse and the accessor used for this variable in both default passes
        /// and in FetchComplete.
        /// </summary>
        public VarType Type;


}



} //End Namespace
