using System.Collections.Generic;

[System.Serializable]
public class SaveArrVehicle
{
    public int totalBlock;
    public List<string> nameBlock = new List<string>();
    public List<float> posX = new List<float>(), posY = new List<float>(), posZ = new List<float>();
    public List<float> rotX = new List<float>(), rotY = new List<float>(), rotZ = new List<float>(), rotW = new List<float>();
}
