/*
 * The constructor creates a NewRackProperties for the given name and calls ShowDialog on it.
 */
namespace Scheme_Manager.Racks
{
    class ChangeRackProperties
    {
        public ChangeRackProperties(string rackName)
        {
            NewRackProperties np = new NewRackProperties(rackName);
            np.ShowDialog();
        }
    }
}
