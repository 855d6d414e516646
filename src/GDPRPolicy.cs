/*
 * Drives the privacy-consent panel from two PlayerPrefs flags that Update re-reads every frame. An
 * acceptedAds of 0 shows the ads form. A nonzero acceptedAds with acceptedGDPR at 0 shows the GDPR
 * form, and both nonzero hide the panel. The public methods are button handlers that only write
 * the flags, so the panel changes on the next Update; an acceptedAds of 2 also hides ButtonBack.
 */
using UnityEngine;

public class GDPRPolicy : MonoBehaviour
{
    public GameObject PanelPrivacyPolicy;
    public GameObject FormGDPR;
    public GameObject FormAds;
    public GameObject ButtonBack;

    /// <summary>
    /// 0 - не принял соглашение о сборе данных от рекламной компании
    /// 1 - согласился на сбор данных от рекламной компании
    /// 2 - рекламная компания запустилась
    /// </summary>
    int acceptedGDPR, acceptedAds;  

    void Start()
    {       
        
    }

    
    void Update()
    {
        acceptedGDPR = PlayerPrefs.GetInt("acceptedGDPR");
        acceptedAds = PlayerPrefs.GetInt("acceptedAds");

        if (acceptedAds == 0)
        {
            if (!PanelPrivacyPolicy.activeSelf)
            {
                PanelPrivacyPolicy.SetActive(true);
            }
            if (!FormAds.activeSelf)
            {
                FormAds.SetActive(true); 
            }
            if (FormGDPR.activeSelf)
            {
                FormGDPR.SetActive(false); 
            }
        }
        // The three show/hide branches have disjoint conditions, so at most one of them runs each
        // frame.
        if (acceptedAds != 0 && acceptedGDPR == 0)
        {
            if (!PanelPrivacyPolicy.activeSelf)
            {
                PanelPrivacyPolicy.SetActive(true);
            }
            if (FormAds.activeSelf)
            {
                FormAds.SetActive(false);
            }
            if (!FormGDPR.activeSelf)
            {
                FormGDPR.SetActive(true);
            }
        }

        if (acceptedAds == 2)
        {
            if (ButtonBack.activeSelf)
            {
                ButtonBack.SetActive(false);
            }            
        }
                

        if (acceptedAds != 0 && acceptedGDPR != 0)
        {
            if (PanelPrivacyPolicy.activeSelf)
            {
                PanelPrivacyPolicy.SetActive(false);
            }
            if (!FormGDPR.activeSelf)
            {
                FormGDPR.SetActive(true);
            }
            if (FormAds.activeSelf)
            {
                FormAds.SetActive(false);
            }
        }
    }

    public void EnablePanel() {   
        
        // A stored 2 is kept, so EnablePanel does nothing once the flag has reached 2; any other
        // value is reset to 0, which reopens the ads form.
        if (acceptedAds != 2)
        {
            acceptedAds = 0;
            PlayerPrefs.SetInt("acceptedAds", acceptedAds);
        }
    }

    public void GDPRAds(int idChoice) {
        // Any choice other than 2 records 1; a choice of 2 leaves the flag unchanged.
        if (idChoice != 2)
        {
            acceptedAds = 1;
            PlayerPrefs.SetInt("acceptedAds", acceptedAds);
        }
    }

    public void ButtonGDPR(int idButton) {
        // Button 0 clears the ads choice so the ads form returns; button 1 records GDPR
        // acceptance; other ids change nothing.
        if (idButton == 0)
        {
            acceptedAds = 0;
            PlayerPrefs.SetInt("acceptedAds", acceptedAds);
        }
        if (idButton == 1)
        {
            acceptedGDPR = 1;
            PlayerPrefs.SetInt("acceptedGDPR", acceptedGDPR);
        }             
    }

}
