/*
 * Converts test steps to and from JSON for Newtonsoft.Json. Reading wraps the loaded object in an
 * UndefinedTestStep as it stands. Writing lets an UndefinedTestStep emit its own JSON; any other
 * step becomes an object holding its name, runtime type name, numeric state and a measurement
 * object built by reflection from members marked with TestStepJsonReportStoreAttr.
 */
using System;
using System.Reflection;

namespace NORLANIA.FileHandling {
    /// <summary>
    /// JSON serializer
    /// </summary>
    public class TestStepJSONSerializer : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Determines type is valid for this serializer
        /// </summary>
        public override bool CanConvert( Type objectType ) =>
            objectType == typeof( FunctionTest.TestStep );

        /// <summary>
        /// Deserialize from JSON
        /// </summary>
        public override object ReadJson( Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer )
        {
            Newtonsoft.Json.Linq.JObject jObject = Newtonsoft.Json.Linq.JObject.Load( reader );
            // The "_type" value is not inspected, so every step read back is an UndefinedTestStep,
            // whatever type wrote it.
            return new FunctionTest.TestSteps.UndefinedTestStep( jObject );
        }

        /// <summary>
        /// Serialize to JSON
        /// </summary>
        public override void WriteJson( Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer )
        {
            FunctionTest.TestStep testStep = (FunctionTest.TestStep)value;
            Newtonsoft.Json.Linq.JObject result = new Newtonsoft.Json.Linq.JObject();
            Type testsStepType = testStep.GetType();

            // Exact type comparison, so a subclass of UndefinedTestStep takes the reflection
            // branch instead.
            if( testsStepType == typeof( FunctionTest.TestSteps.UndefinedTestStep ) ) {
                Newtonsoft.Json.Linq.JToken jToken = ((FunctionTest.TestSteps.UndefinedTestStep)testStep).writeJson();
                jToken.WriteTo( writer );
            } else {
                result["_name"] = testStep.Name;
                result["_type"] = testsStepType.Name;
                // The state is stored as a JSON integer rather than as an enum name.
                result["_state"] = (Newtonsoft.Json.Linq.JToken)(int)(UInt32)testStep.State;
                Newtonsoft.Json.Linq.JObject measurements = new Newtonsoft.Json.Linq.JObject();
                result["_measurement"] = measurements;

                // GetProperties without binding flags returns public properties only, static ones
                // included.
                foreach( var prop in testsStepType.GetProperties() ) {
                    var attr = prop.GetCustomAttribute<TestStepJsonReportStoreAttr>();
                    if( attr != null ) {
                        var propValue = prop.GetValue( testStep );
                        string name = prop.Name;
                        if( attr.Name != null )
                            name = attr.Name;

                        // Null values are skipped, so the key is absent rather than null.
                        // JObject.Add throws if a property and a field map to the same report
                        // name.
                        if( propValue != null )
                            measurements.Add( name, Newtonsoft.Json.Linq.JToken.FromObject( propValue ) );
                    }
                }

                foreach( var field in testsStepType.GetFields() ) {
                    var attr = field.GetCustomAttribute<TestStepJsonReportStoreAttr>();
                    if( attr != null ) {
                        var fieldValue = field.GetValue( testStep );
                        string name = field.Name;
                        if( attr.Name != null )
                            name = attr.Name;

                        if( fieldValue != null )
                            measurements.Add( name, Newtonsoft.Json.Linq.JToken.FromObject( fieldValue ) );
                    }
                }

                // The object is written only after all measurements are gathered.
                result.WriteTo( writer );
            }
        }
    }
	   	 
}
