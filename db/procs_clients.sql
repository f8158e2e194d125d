-- Procedures of the client pages (frmNsdlClients_JointHolders).
CREATE OR REPLACE FUNCTION sp_ShowNsdlClients_JointHolders(ben_acc_id varchar)
RETURNS TABLE (NsdlClients_BenSecondHolderName varchar, NsdlClients_SecondHolderFatherHusbandName varchar, NsdlClients_SecondHolderPAN varchar, NsdlClients_SecondHolderMapin varchar, NsdlClients_SecondHolderEmail varchar, NsdlClients_SecondHolderMobile varchar, NsdlClients_SecondHolderSMSFlag char(1),
  NsdlClients_BenThirdHolderName varchar, NsdlClients_ThirdHolderFatherHusbandName varchar, NsdlClients_ThirdHolderPAN varchar, NsdlClients_ThirdHolderMapin varchar, NsdlClients_ThirdHolderEmail varchar, NsdlClients_ThirdHolderMobile varchar, NsdlClients_ThirdHolderSMSFlag char(1))
LANGUAGE sql AS $$
  SELECT n.NsdlClients_BenSecondHolderName, n.NsdlClients_SecondHolderFatherHusbandName, n.NsdlClients_SecondHolderPAN, n.NsdlClients_SecondHolderMapin, n.NsdlClients_SecondHolderEmail, n.NsdlClients_SecondHolderMobile, n.NsdlClients_SecondHolderSMSFlag,
    n.NsdlClients_BenThirdHolderName, n.NsdlClients_ThirdHolderFatherHusbandName, n.NsdlClients_ThirdHolderPAN, n.NsdlClients_ThirdHolderMapin, n.NsdlClients_ThirdHolderEmail, n.NsdlClients_ThirdHolderMobile, n.NsdlClients_ThirdHolderSMSFlag
  FROM Master_NsdlClients n WHERE n.NsdlClients_BenAccountID = ben_acc_id
$$;
