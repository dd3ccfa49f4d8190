using Newtonsoft.Json.Linq;

namespace NORLANIA.FunctionTest.TestSteps
{
    /// <summary>
    /// Implementation of unknown TestSteps.
    /// Reads type, state, name and measurement data from JSON and keeps the measurement in the JObject.
    /// </summary>
    public class UndefinedTestStep : TestStep
    {
        public readonly JObject ResultData;
        public readonly string Typename;


        public UndefinedTestStep(JObject data)
        {
            // A missing "_measurement" gives null here; writeJson then leaves the key out.
            ResultData = (JObject)data["_measurement"];
            Typename = (string)data["_type"];
            // Read as int and reinterpreted as uint, the inverse of writeJson; a missing "_state"
            // makes this conversion throw.
            State = (TestState)(uint)(int)data["_state"];
            Name = (string)data["_name"];
        }

        /// <summary>
        /// Converts the currently stored data to JSON.
        /// </summary>
        internal JObject writeJson()
        {

            var json = new JObject();
            json["_type"] = Typename;
            // Cast back to int so that a reloaded file gives the same State.
            json["_state"] = (int)(uint)State;
            json["_name"] = Name;
            if (ResultData != null)
            {
                json["_measurement"] = ResultData;
            }


            return json;
        }
    }
}
