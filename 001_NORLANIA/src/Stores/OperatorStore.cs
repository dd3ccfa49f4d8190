/*
 * Keeps the operator currently in use in one process-wide instance and raises
 * CurrentOperatorChanged on each assignment. The private constructor seeds an operator whose
 * fields are all empty strings.
 */
using System;
using NORLANIA.Models;

namespace NORLANIA.Stores
{
    public class OperatorStore
    {
        private static OperatorStore instance = new OperatorStore();

        public static OperatorStore Instance {
            get
            {
                return instance;
            }
        }

        public event Action CurrentOperatorChanged;

        private Operator _currentOperator;
        public Operator CurrentOperator 
        {
            get
            {
                return _currentOperator;
            }
            set
            {
                // The event fires on every assignment, even of the same operator, while changes to
                // fields of the held operator raise nothing.
                _currentOperator = value;
                CurrentOperatorChanged?.Invoke();
            }
        }
        
        private OperatorStore() 
        {
            _currentOperator = new Operator()
            {
                Name = "",
                Address = "",
                City = "",
                Country = "",
                Email = "",
                Phone = "",
                StateProvince = "",
                ZipPostalCode = ""
            };
        }
    }
}
