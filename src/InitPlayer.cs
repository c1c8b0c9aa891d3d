using System;
using UnityEngine;

[System.Serializable]
public class InitPlayer : MonoBehaviour
{
    string carName;
    public virtual void Start()
      	{
			//variable global del tipo de coche que el usuario ha seleccionado al comienzo del juego, por defecto Tsunami3, de la página inicial
	        carName = PlayerPrefs.GetString("car", "Tsunami3");
			//instancintado del coche
	        Instanciar(carName);
			//medidas de seguridad, ponemos las luces de freno encendidas en los coches del enemigo
	        BrakeLightsEnemy();
      	}
      public virtual void Instanciar(String carName)
      	{
			//metemos en car el prefab correspondiente
	        GameObject car = Instantiate(Resources.Load(carName),transform.position, transform.rotation)as GameObject;
			//ponemos su tag en player
	        car.transform.tag= "Player";
			//ponemos como máximo giro 20, aunque no nos va a pasar nada, ya que no pasamos por ningún charco de aceite, sólo queremos usar el script Car.cs
	        car.GetComponent<Car>().maximumTurn=20;
			//seteamos las luces de freno
	        SetMaterial(car, Resources.Load("Material/"+carName+"/m3") as Material);        
      	}
      public virtual void BrakeLightsEnemy()
        {
            GameObject[] listCars;
            listCars = GameObject.FindGameObjectsWithTag("enemy");
			
            // Enemies default to m2. When several share a name, a later match sets m1 on the
            // earlier car. For example, three cars A, B and C with the same name end up with m1,
            // m1 and m2.
            for (int i = 0; i < listCars.Length; i++)
            {
                string name1 = listCars[i].transform.name;
                SetMaterial(listCars[i], Resources.Load("Material/" + name1 + "/m2") as Material);
				
                for (int j = i + 1; j < listCars.Length; j++)
                {
                    string name2 = listCars[j].transform.name;
                    if (name1 == name2)
                    {
                        SetMaterial(listCars[i], Resources.Load("Material/" + name1 + "/m1") as Material);
                        SetMaterial(listCars[j], Resources.Load("Material/" + name1 + "/m2") as Material);

                    }
					
                }
            }
			
        }
      public virtual void SetMaterial(GameObject car, Material mat)
        {
            car.GetComponent<Car>().brakeLights = mat;
            car.transform.Find("Body/Lights").GetComponent<GetBrakeMaterial>().GetFromParent();
        }
}
