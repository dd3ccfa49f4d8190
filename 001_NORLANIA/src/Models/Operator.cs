/*
 * Plain record of an operator's name, postal address and contact details. The copy constructor
 * duplicates all eight string properties.
 */
namespace NORLANIA.Models
{
    public class Operator
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string StateProvince { get; set; }
        public string ZipPostalCode { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        public Operator() { }
        /// <summary>
        /// Dereferences op directly, so passing null throws NullReferenceException.
        /// </summary>
        public Operator(Operator op)
        {
            Name = op.Name;
            Address = op.Address;
            City = op.City;
            StateProvince = op.StateProvince;
            ZipPostalCode = op.ZipPostalCode;
            Country = op.Country;
            Email = op.Email;
            Phone = op.Phone;
        }
    }
}
