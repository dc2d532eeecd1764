/*
 * Declares the exceptions raised while handling materials. Three of them build their message with
 * MApplication.Translate from a key and a default text, filling the {0} and {1} placeholders with
 * the values passed in. SerialNrAlreadyExistForMaterialException instead takes a message that the
 * caller has already built.
 */
using System;
using EvviRel.AppBase;

namespace MOT.Storage
{
    public class SerialNrAlreadyExistForMaterialException : Exception
    {
        public SerialNrAlreadyExistForMaterialException(string message) : base(message)
        { }
    }

    public class NegativeQuantityException : Exception
    {
        /// <summary>
        /// Takes no arguments, so the message is always the same translated text whatever quantity
        /// was asked for.
        /// </summary>
        public NegativeQuantityException() : base(MApplication.Translate("NegativeQuantityException", "The operation cannot be performed because the requested quantity is not available,  modify the requested quantity or check the stock"))
        { }
    }

    public class WrongQuantityForSerialManagedMaterialException : Exception
    {
        /// <summary>
        /// The material description fills {0} in the translated text.
        /// </summary>
        public WrongQuantityForSerialManagedMaterialException(string matDescription) : base(MApplication.Translate("WrongQuantityForSerialManagedMaterialException", "Material {0} is serial number managed. Quantity must be 1 !, set quantity to 1.", matDescription))
        { }
    }

    /// <summary>
    /// Thrown when the found serial number does not match the asked one
    /// </summary>
    public class SerialNumberDoesNotMatchException : Exception
    {
        /// <summary>
        /// The asked serial number fills {0} and the found one fills {1}.
        /// </summary>
        public SerialNumberDoesNotMatchException(string askedSerialNumber, string foundSerialNumber) : 
            base(MApplication.Translate(
                "SerialNumberDoesNotMatchException",
                "Serial number does not match! Serial number {0} is asked while serial number {1} has been found, serial number must match.",
                askedSerialNumber,
                foundSerialNumber)) { }
    }

}
