/*
 * Validation checks that throw a ValidationException, which carries the offending Unity object
 * with the message. CheckMissingMeshes collects every mesh filter and skinned renderer under a
 * GameObject, inactive ones included, whose mesh is null or has no vertices, and throws one
 * exception naming them all. CheckMissingMonobehvaiours walks the hierarchy, gathers the names of
 * objects that have null component slots, and throws with a numbered list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

//This is kind of like an assert but can be shows as an error to the user (who is often a level designer or level artist)
public class ValidationException : Exception
{
	public ValidationException(string pMessage, UnityEngine.Object pSourceObject, ValidationException pInnerException = null) : base(pMessage, pInnerException)
	{
		sourceObject = pSourceObject;
	}
	
	public UnityEngine.Object sourceObject { get; private set; }
	public ValidationException innerValidationException
	{
		get
		{
			// The as-cast gives null when there is no inner exception.
			return InnerException as ValidationException;
		}
	}
}

public class ValidationUtility
{
	//Used by tools and runtime management to validate fbx files
	public static void CheckMissingMeshes(GameObject pGameObj)
	{
		StringBuilder lMissingMeshes = new StringBuilder();
		int lMissCount = 0;
		
		MeshFilter[] lMeshFilters = pGameObj.GetComponentsInChildren<MeshFilter>(true);
		for(int i=0; i<lMeshFilters.Length; i++)
		{
			if( lMeshFilters[i].sharedMesh == null || lMeshFilters[i].sharedMesh.vertexCount == 0 )
			{
				lMissingMeshes.Append( lMeshFilters[i].name + ", " );
				lMissCount++;
			}
		}
		
		SkinnedMeshRenderer[] lMeshRenderers = pGameObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for(int i=0; i<lMeshRenderers.Length; i++)
		{
			if(lMeshRenderers[i].sharedMesh == null || lMeshRenderers[i].sharedMesh.vertexCount == 0 )
			{
				lMissingMeshes.Append( lMeshRenderers[i].name + ", " );
				lMissCount++; 
			}
		}
		
		if( lMissCount > 0 )
		{
			// Both start null, so the exception always points at pGameObj and uses its name.
			UnityEngine.Object lSourceObject = null;
			string lResourceName  = null;
			
			if( lSourceObject == null )
			{
				lSourceObject = pGameObj;
			}
			if( string.IsNullOrEmpty( lResourceName ) )
			{
				lResourceName = pGameObj.name;
			}
			
			throw new ValidationException( String.Format( "[Art] Missing meshes: {0} on model: {1}. This can occur when an FBX is re-exported and the layers in " +
			                                              "Lightwave have changed or been renamed. Missing Meshes:\n{2}", lMissCount, lResourceName, lMissingMeshes ), lSourceObject );
		}
	}

	public static void CheckMissingMonobehvaiours( GameObject pGameObject )
	{
		List<string> lMissedObjects = new List<string>();
		CalculateMissingMonobehvaiours( pGameObject, ref lMissedObjects );
		if( lMissedObjects.Count > 0 )
		{
			StringBuilder lOutputBuilder = new StringBuilder();
			for(int i=0; i<lMissedObjects.Count; ++i)
			{
				// Example: three objects give the lines " 000.A", " 001.B" and " 002.C", each
				// ending in a newline.
				lOutputBuilder.Append( " " + i.ToString("d3") + "." + lMissedObjects[i] + "\n" );
			}
			throw new ValidationException( String.Format( "Found {0} missing components in GameObject: {1} All missing:{2}", lMissedObjects.Count, pGameObject.name, lOutputBuilder ), pGameObject );
		}
	}
	
	public static void CalculateMissingMonobehvaiours( GameObject pGameObject, ref List<string> pMissing )
	{
		int lMissingComponents = 0;
		var lComponents = pGameObject.GetComponents<Component>();
		
		for(int i=0; i<lComponents.Length; ++i)
		{
			var lComponent = lComponents[i];
			// A component whose script cannot be loaded comes back null here, and an object is
			// listed once however many such slots it has.
			if( lComponent == null )
			{
				++lMissingComponents;
			}
		}
		
		if(lMissingComponents > 0)
		{
			pMissing.Add( pGameObject.name );
		}
		
		Transform lParent = pGameObject.transform;
		for(int i=0; i<lParent.childCount; ++i)
		{
			// Recurses depth-first through every child, active or not, adding to the same list.
			CalculateMissingMonobehvaiours( lParent.GetChild(i).gameObject, ref pMissing );
		}
	}
	
	public interface IValidatable
	{
		void RunValidation();
	}
}
