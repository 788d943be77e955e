/*
 * On start, activates the assigned gateway UI; Awake does nothing.
 */
using UnityEngine;

public class LoginControl : MonoBehaviour
{
    public UIGateway UI_Gateway;
    
    private void Awake()
    {
    }
    
    private void Start()
    {
        UI_Gateway.ActiveUI();
    }
}
