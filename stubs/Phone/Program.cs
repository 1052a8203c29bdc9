// The start on the stand-in phone: runs SeldaNex's App on PhoneHost with the console's input and
// output. Arguments: none (the tile), a page such as /Pages/NewSMS.xaml, or --activate.
using System;
using WindowsPhone;

PhoneHost.Run(typeof(SeldaNex.App), args, Console.In, Console.Out);
