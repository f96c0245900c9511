/*
 * Engine exception type whose constructor takes an exception and a version.
 */
using System;
namespace BrainEngine.BrainEngine2
{
    public class BrainException : Exception
    {
        public BrainException(Exception exception, Version version)       
        {            
        }      
    }
}
