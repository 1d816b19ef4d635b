/*
 * Two plain holders of strings: a device's manufacturer, model and description, and an option's
 * manufacturer, model, name and description. Neither holds any logic.
 */
namespace Scheme_Manager
{
    //Кэш для избежания лишних вызовов в базу данных
    public class DeviceCache
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
    }

    public class OptionCache
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Description { get; set; }
    }
}
