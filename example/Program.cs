// The start: builds the scene, then plays each command of standard input and prints the screen.
var scene = new Scene();
System.Console.WriteLine(scene.Screen());
string command;
while ((command = System.Console.ReadLine()) != null)
{
    scene.Run(command);
    System.Console.WriteLine(scene.Screen());
}
