/*
 * Callback for IabWrapper results that carries an error string.
 */
using UnityEngine;



public delegate void IabDelegate( string error );
