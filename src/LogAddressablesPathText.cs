using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

public class LogAddressablesPathText : MonoBehaviour
{
  private Text text;

  // Start is called before the first frame update
  void Start()
  {
  	text = GetComponent<Text>();
  }

  // Update is called once per frame
  void Update()
  {
  	// Text is rewritten every frame and is skipped if no Text component exists on this object.
  	if(text)
  	{
  		text.text = "Runtime Path: " + Addressables.RuntimePath; 
  		text.text += System.Environment.NewLine;
  	}
  }	
  
}
