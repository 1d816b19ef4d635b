namespace Scheme_Manager.Attributes.Classes
{
    /// <summary>
    /// A device of the project attributes list.
    /// </summary>
    public class ProjectAttributeItem
    {
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
    }

    /// <summary>
    /// A parameter value of a model in the shared library; ParameterForeign is the parameter's name.
    /// </summary>
    public class Parameter
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Value { get; set; }
        public string ParameterForeign { get; set; }
    }

    /// <summary>
    /// A parameter value of one device of the project; ParameterForeign is the parameter's name.
    /// </summary>
    public class ProjectAttribute
    {
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Value { get; set; }
        public string ParameterForeign { get; set; }
    }
}
