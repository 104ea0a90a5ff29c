// Stands in for the FSG framework's JSON serializer strategy for PlayFab.Json: public fields, enums by name.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class FSGSerializerStrategy : JsonSerializerSettings
{
    public FSGSerializerStrategy()
    {
        Converters.Add(new StringEnumConverter());
    }
}
