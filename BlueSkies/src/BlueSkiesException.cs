/*
 * Error type whose Reason() returns the stored message behind a fixed prefix; the constructors
 * keep only the message, and the parameterless one leaves it empty.
 */
using System;

namespace BlueSkies
{
  public class BlueSkiesException : System.ApplicationException
  {
        private string _message = "";

        public BlueSkiesException(string message, Exception inner)
        {
            _message = message;
        }
        public BlueSkiesException(string message)
        {
            _message = message;
        }

        public BlueSkiesException()
        { 
        }

        public string Reason() { return ("SilverLining Exception: " + _message); }
    }

}
