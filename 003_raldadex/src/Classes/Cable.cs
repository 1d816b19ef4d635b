/*
 * Describes one cable connection as a flat set of text properties. Each end has its own system
 * name, connector, port, location and model, with the Out group for one end and the In group for
 * the other, followed by the cable's type, length and route.
 */
namespace raldadex.Classes
{
    public class Cable
    {
        public string CableNumber
        {
            get;
            set;
        }

        public string SysnameOut
        {
            get;
            set;
        }

        public string ConnectorOut
        {
            get;
            set;
        }

        public string PortOut
        {
            get;
            set;
        }

        public string LocationOut
        {
            get;
            set;
        }

        public string ModelOut
        {
            get;
            set;
        }
        
        public string SysnameIn
        {
            get;
            set;
        }

        public string ConnectorIn
        {
            get;
            set;
        }

        public string PortIn
        {
            get;
            set;
        }

        public string LocationIn
        {
            get;
            set;
        }

        public string ModelIn
        {
            get;
            set;
        }

        public string CableType
        {
            get;
            set;
        }
        
        /// <summary>
        /// Length is kept as text, so any arithmetic on it needs parsing first.
        /// </summary>
        public string CableLength
        {
            get;
            set;
        }
        
        public string CableRoute
        {
            get;
            set;
        }
    }
}
